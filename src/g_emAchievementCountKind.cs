namespace XiaWorld
{
    /// <summary>
    /// 成就事件(_CountBegin到_CountEnd之间为累计计数,以"A_"+名字存于GlobleDataMgr)
    /// </summary>
    public enum g_emAchievementCountKind
    {
        _CountBegin = 1000,     //计数在1000到2000之间(成就窗口以此显示进度与统计, 统计从God_Count起)
        God_Count,              //飞升
        Kill_Count,             //击杀
        KillDisciple_Count,     //击杀内门
        Die_Count,              //死亡
        DiscipleDie_Count,      //内门死亡
        Explore_Count,          //探索
        FindPlace_Count,        //发现地点
        Food_Count,             //食物
        Dan_Count,              //炼丹
        Fu_Count,               //画符
        Refining_Count,         //炼器
        RefiningBody_Count,     //炼体
        RefiningSoul_Count,     //炼魂
        Esoterica_Count,        //参悟秘籍
        ArtItem_Count,          //艺术品
        ClosedDoor_Count,       //闭关
        Ghost_Count,            //化鬼
        Parasitic_Count,        //夺舍
        Sacrifice_Count,        //献祭
        SeachSoul_Count,        //搜魂
        RobAge_Count,           //夺寿
        RobBody_Count,          //夺体
        Persuade_Count,         //劝说
        SchoolFabao_Count,      //门派法宝
        _CountEnd,

        //条件检查
        YearChange = 2000,      //年份
        GameSchoolOwn,          //门派人数
        GameSchoolDiscipleOwn,  //内门人数
        SchoolScore,            //门派评分
        SchoolRank,             //门派声望
        SchoolFengshui,         //门派风水
        RoomFengshui,           //房间风水
        DSkillLevel,            //技能等级
        SelectGong,             //选择功法
        GoldDan,                //金丹
        God,                    //飞升
        GroundGod,              //地仙
        UseMagic,               //使用法术
        WeatherEnd,             //天气结束
    }
}
