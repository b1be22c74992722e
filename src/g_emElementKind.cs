namespace XiaWorld
{
    /// <summary>
    /// 五行类型(数值与GameDefine中生克表及g_emMapEffectKind.Jin起的五行影响对应)
    /// </summary>
    public enum g_emElementKind
    {
        None = 0,
        Null = None,    //无属性
        Jin = 1,        //金
        Mu = 2,         //木
        Shui = 3,       //水
        Huo = 4,        //火
        Tu = 5,         //土
        Earth = Tu,     //五行末位
        Chaos = 6,      //混元
    }
}
