namespace XiaWorld
{
    /// <summary>
    /// 五行关系
    /// </summary>
    public enum g_emElementRelation
    {
        None = 0,
        Same,       //同属
        Born,       //相生
        Contrary,   //相克
    }
}
