namespace XiaWorld
{
    public enum g_emPracticeResourceType
    {
        None = 0,
        Ling,   //消耗灵气
        Experience, //经验
        Understand, //感悟
        Stage,  //境界
        Age,    //寿元
    }
}
