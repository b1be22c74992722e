namespace XiaWorld
{
    //瓶颈类型
    public enum g_emGongBottleNeckType
    {
        None = 0,

        Chance = 1,//机缘问题
        Explore = 2,//历练问题
        Work = 3,//做事课题
        Gold = 4,//筑基金丹
        Thunder = 5,//飞升渡劫
        God = 6,//神通渡劫
        Die = 7,//走火入魔
    }
}
