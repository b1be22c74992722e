namespace XiaWorld
{
    /// <summary>
    /// NPC状态枚举
    /// </summary>
    public enum g_emNpcSpecailFlag
    {
        None,
			
		FLAG_NOMAGIC,

		FLAG_FIGHTHIDE,
		
		FLAG_LEFTHANDED, //强制左撇子
		FLAG_LAME, //心梗跛脚
		FLAG_OPPOSITESEXANI_M, //强制异性移动动画man
		FLAG_OPPOSITESEXANI_F, //强制异性woman
		FLAG_HAVEUMBRELLA, //打伞的状态
		FLAG_CANNOT_UNEQUPT, //NPC无法脱下
		FLAG_DISSATISFACTION, //不满意现世
		FLAG_BASEPRACTICE,
		FLAG_NEGATIVETIME,
		FLAG_NONEED,
		FLAG_MAGICDAMAGE,
		FLAG_NOCOMMUNICATE,
		FLAG_NOMOOD, //无法自动赋予心情BUFF
		FLAG_MAGIC, //魔法
		FLAG_NOTNEGATIVE,

		FLAG_ISVISTOR,

        FLAG_Healing_Damage,//复苏康健
        FLAG_Healing_Physique,//复苏康健
        FLAG_Healing_Intelligence,//复苏康健
        FLAG_Healing_Charisma,//复苏康健
        FLAG_Healing_Perception,//复苏康健

        FLAG_AbsorbGong_5,
        FLAG_AbsorbGong_6,
        FLAG_AbsorbGong_9,

        FLAG_SACRIFICIAL,

        FLAG_NOLING,//无法获取灵气修炼
        FLAG_TREATSLEEP,

        FLAG_RUNAWAY,//逃跑状态
        FLAG_FLYGAWALY,


        FLAG_PRACTICEDIE,
        FLAG_SeachSoul,
        FLAG_MAGICING,

        FLAG_NoDemon,//不可以入魔

        FLAG_ANIMAL_LEAVEMAP,//进入野外
        FLAG_FREEPATH,//自由通过性

        FLAG_PRACTIVING,
        FLAG_THUNDERING,
        FLAG_ISFREE,//自由
        FLAG_NOFIGHT,//非战斗状态的无敌
        FLAG_DROPSOULCRYSTAL,
        FLAG_ISTEACHER, //为亲传弟子讲解中
        FLAG_BEPICK,

		FLAG_NOTRUNAWAY,
		FLAG_FLAG,
        FLAG_NOSLEEP,
        FLAG_NYFOLLOW,
        FLAG_CANTSELECT,//无法选择

        FLAG_GLODTITLE,//金黄色称谓
        FLAG_EXPLORESTAY,//外出历练逗留
        FLAG_CANTEXPLORESTAY,//不可外出历练逗留
        _FLAGEND = 10000,


        SkillSing, //正在吟唱
        OutFireCount, //外丹上火计数次
        CarryKind,	//搬运类型
        HelperType,	//帮工类型

        WaitHelping,
        LostHand,
        LostEye,
        WaitReceive,
        MapExploring,

        WorkBroken,
        BrokenNeck,//其他教训

        WaitDefection,//等待策反

        NpcBindPuppet,//侍者绑定NPC
        PuppetBindNpc,//NPC绑定侍者
        TeachFlag,//NPC教学标记

        PuppetFrom, //侍者来自外圈NPCID

        _Other = 100000,
    }
}
