namespace XiaWorld
{
    //单体命令
    public enum g_emIndividualCommandType
    {
        None = 0,

        BrokenNeck = 1,     //教训逐客令
        EatItem = 2,        //吃东西
        EquipItem = 3,      //让NPC装备物品
        Attack = 4,         //攻击NPC
        CastSkill = 5,      //释放技能
        RefiningFabao = 6,  //炼制法宝
        Teach = 7,          //亲传
        RefiningDan = 8,    //炼制丹药
        Bury = 9,           //埋葬NPC
        MoveNpc = 10,       //移动NPC（奇遇）
        PaintCharm = 11,   //画符
        ItemShelf = 12,   //让物品移动到货架
        ItemShelfFabo = 13,   //让法宝移动到货架
        BrokenGodNeck = 14,   //教训飞升逐客令
        MulAttack = 15,       //群体攻击NPC
        JiangDao = 16, //演道
        Guanding = 17,//灌顶
        KaiGuang = 18,//开光
        CuiTi=19,//淬体
        ShelfMove=20, //移动到货架

        //魔法
        _MAGICBEGIN =  1000,
        RobBodyLow = 1001,//盗墓低级
        RobBodyHigh = 1002,//盗墓高级

        NpcWithSelf = 1003,//兵解
        Npc = 1004,
        NormalNpc = 1005,//吸取顽强
        NormalNpcRace =1006 ,
        NormalRaceSexNpc = 1007,
        Plant = 1008,
        DieStay = 1009,//尸体重新维持
        CloseDoor = 1010,//破戒
        AbsorbLing =1011,//吸灵
        AbsorbLing_Live =1012,
        AbsorbLing_Body = 1013,
        AbsorbLing_Thing = 1014,
        AbsorbLing_Item = 1015,
        BuildPuppet = 1016,//修理侍者
        MakePuppet = 1017,//炼制侍者
        MakeSoulCrystal = 1018,//炼制神魂晶
        SoulCrystalYouPowerUp = 1019,//提升神魂晶幽力 
        SoulCrystalLingPowerUp = 1020,//提升神魂晶灵力
        RebornSelf = 1021, // 再生尸体        
        _MAGIC_END = 1022,
    }
}
