namespace XiaWorld
{
    public enum g_emNpcSkillType
    {
        None = 0,
        Fight,          //. 战力
        Qi,             //. 筑气
        SocialContact,  //. 交际
        Medicine,       //. 药理
        Cooking,        //. 烹饪
        Building,       //. 建筑
        Farming,        //. 农药
        Mining,         //. 矿石
        Art,            //. 工艺
        Manual,         //. 技巧
        DouFa,          //. 斗法
        DanQi,          //. 丹气
        Fabao,          //. 法宝
        FightSkill,     //. 战技
        Barrier,        //. 阵网
        _Count,
    }
}
