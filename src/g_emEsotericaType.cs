namespace XiaWorld
{
    /// <summary>
    /// 秘籍类型
    /// </summary>
    public enum g_emEsotericaType
    {
        None = 0,
        Gong,       //功法
        Fabao,      //法宝
        Refining,   //炼器
        Skill,      //技艺
        Art,        //艺术
        Barrier,    //阵法
        Dan,        //丹道
    }
}
