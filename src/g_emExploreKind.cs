namespace XiaWorld
{
    //历练类型
    public enum g_emExploreKind
    {
        None = 0,

        Free = 1,   //游历
        Join = 2,   //归附
        Story = 3,  //奇遇
        GoodFight = 4,  //切磋
        BadFight = 5,   //复仇
        Visit = 6,  //拜访
        Treasure = 7,   //寻宝
        Find = 8,       //搜寻
        City = 9,       //巡游
        HighFind = 10,   //探秘
        Secret = 11,     //秘境

        Story_Cold = 12,  //奇遇
        Find_Cold = 13,    //搜寻
        HighFind_Cold = 14,  //探秘
        Secret_Cold = 15,    //秘境

        Story_XiuLian_Jin = 16,  //奇遇
        Story_XiuLian_Mu = 17,  //奇遇
        Story_XiuLian_Shui = 18,  //奇遇
        Story_XiuLian_Huo = 19,  //奇遇
        Story_XiuLian_Tu = 20,  //奇遇

        HighFind_Jin = 21,   //探秘
        HighFind_Mu = 22,   //探秘
        HighFind_Shui = 23,   //探秘
        HighFind_Huo = 24,   //探秘
        HighFind_Tu = 25,   //探秘

        Story_QiSha = 26,  //奇遇
        Story_MuBai = 27,  //奇遇
        Story_JianZhong = 28,  //奇遇
        Story_YiJieLieFeng = 29,  //奇遇
        Story_TianJi = 30,  //奇遇

        BaoZang_DengXian = 31,  // 登仙淬液
        BaoZang_FeiLei = 32,    // 非雷仙藤
        BaoZang_YuJingTan = 33, // 玉精神潭
        BaoZang_XieDiLing = 34, // 蝎地灵材榷场
        BaoZang_TaoHuaZhang = 35, // 桃花障
        BaoZang_ChiLianYuan = 36, // 赤练渊
        BaoZang_LiHenHai = 37,     //离恨海
        BaoZang_YuLun = 38,         //玉轮中条
        BaoZang_XuanKong = 39,     //玄空入具

        BaoZang_QingLianShan = 40, //青莲山

        LingWu_DanXia = 41, //现象类-丹霞
        LingWu_JiuHua1 = 42, //现象类-九华
        LingWu_JiuHua2 = 43, //现象类-九华
        LingWu_LongHu = 44, //现象类-龙虎  
    }
}
