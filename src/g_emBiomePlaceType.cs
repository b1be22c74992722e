namespace XiaWorld
{
    /// <summary>
    /// 生态区放置类型
    /// </summary>
    public enum g_emBiomePlaceType
    {
        None = 0,
    }
}
