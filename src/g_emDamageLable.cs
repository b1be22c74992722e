namespace XiaWorld
{
    /// <summary>
    /// 伤害标签
    /// </summary>
    public enum g_emDamageLable
    {
        None = 0,
    }
}
