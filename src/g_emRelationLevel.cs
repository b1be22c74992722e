namespace XiaWorld
{
    /// <summary>
    /// 关系级别
    /// </summary>
    public enum g_emRelationLevel
    {
        None = 0,

        School              = 1,  //同门
        Practice2           = 2,  //二级关系（Practice2），师兄妹
        Practice1           = 3,  //一级关系（Practice1），好同门
        Family2             = 4,  //二级关系（Family2），邻居
        Friend              = 5,  //朋友
        Fancy               = 6,  //爱慕
        Lover               = 7,  //眷侣
        Enemy               = 8,  //敌对（仇敌）
        Family1             = 9,  //一级关系（Family1），家人（仙侣，伴侣）
    }
}
