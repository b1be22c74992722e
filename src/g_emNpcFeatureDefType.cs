namespace XiaWorld
{
    /// <summary>
    /// 特性类型
    /// </summary>
    public enum g_emNpcFeatureDefType
    {
        Normal = 0, //普通(可随机获得)
        Special,    //特殊
    }
}
