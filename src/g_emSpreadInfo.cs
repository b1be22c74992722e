namespace XiaWorld
{
    /// <summary>
    /// 扩散类型
    /// </summary>
    public enum g_emSpreadKind
    {
        None,
        Fire,   //火扩散

        Count,
    }
}
