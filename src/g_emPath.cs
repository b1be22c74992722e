namespace XiaWorld
{
    /// <summary>
    /// 寻路结果
    /// </summary>
    public enum g_emPath
    {
        None = 0,   //无路可走
        Path,       //可以到达
    }
}
