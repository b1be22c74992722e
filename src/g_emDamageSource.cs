namespace XiaWorld
{
    /// <summary>
    /// 伤害来源
    /// </summary>
    public enum g_emDamageSource
    {
        None = 0,
        Work,   //工作(采矿,砍伐)
        Fire,   //火焰
    }
}
