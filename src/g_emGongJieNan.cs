namespace XiaWorld
{
public enum g_emGongJieNan
{
    None = 0,  

    /// <summary>
    ///  神鱼神鸟（机缘）
    /// </summary>
    Shenyu = 1,
    /// <summary>
    ///  天劫(人祸)
    /// </summary>
    Zhenkong = 2,
    /// <summary>
    ///  混沌入魔(人祸)
    /// </summary>
    Huangu = 3,
}
}
