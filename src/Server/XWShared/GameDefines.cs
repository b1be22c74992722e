/*
 * Holds the game's shared tuning constants, localized label tables and lookup maps as static
 * members of one class, plus helpers that read them to build display text, roll random results and
 * answer rule questions. Most text tables call TFMgr.Get inside static initializers, so their
 * strings are fixed once when the class is first touched. Many float-keyed dictionaries list keys
 * from high to low as threshold bands; GetValueByMap returns the value of the first key not above
 * its input, and the three fengshui getters go through it. Array tables are indexed by casting an
 * enum to int, so their lengths and slot order must stay aligned with those enums. TempDesc and
 * TempFixedDec are shared mutable buffers, filled by their add helpers and reset by their clear
 * helpers between uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;



using CreativeSpore.SuperTilemapEditor;

using XLua;

namespace XiaWorld
{
    /// <summary>
    /// 游戏全局定义
    /// </summary>
    [LuaCallCSharp(XLua.GenFlag.No)]
    public static class GameDefine
    {

        /// <summary>
        /// 每秒帧数
        /// </summary>
        public const int GAME_FPS = 30;
        /// <summary>
        /// 每帧时间
        /// </summary>
        public const float GAME_DT = 0.033333335f;
        /// <summary>
        /// 一天周期
        /// </summary>
        public const float DAY_SECOND = 600f;
        /// <summary>
        /// 一个时辰
        /// </summary>
        public const float HOUR_SECOND = 25f;
        /// <summary>
        /// 0.41666666f
        /// </summary>
        public const float MINUTE_SECOND = 0.41666666f;
        /// <summary>
        /// 积雪最大值
        /// </summary>
        public const float MAX_SONW_NEED = 1200f;
        /// <summary>
        /// 雾气消散需要时间
        /// </summary>
        public const float FOGBACK_SECOND = 1800f;

        /// <summary>
        /// 5点领悟值
        /// </summary>
        public const int LEAD_EXPERIENCEPOINT = 5;
        public const int NPCHOTPOINT_CLICK = 5;
        public const int NPCHOTPOINT_LOOK = 1;
        /// <summary>
        /// 自动存档总数量
        /// </summary>
        public const int AUTOSAVE_COUNT = 5;
        /// <summary>
        /// 自动存档时间900秒
        /// </summary>
        public const float AUTOSAVE_TIME = 900;
        /// <summary>
        /// 自动存档/和游戏结束时间时间独立
        /// </summary>
        public const float HARD_AUTOSAVE_TIME = 900;

        /// <summary>
        /// 增加一点历练值的数值
        /// </summary>
        public const float TREEEXP_BASEPRACTIVE = 1f;
        /// <summary>
        /// 接受任务一次
        /// </summary>
        public const float TREEEXP_GETFUN = 0.4f;
        public const float TREEEXP_PRACTICESKILL = 3f;
        /// <summary>
        /// 丹药50点增加1历练
        /// </summary>
        public const float TREEEXP_DAN_N = 50f;
        /// <summary>
        /// 法宝10点增加1历练
        /// </summary>
        public const float TREEEXP_FABAO_N = 10f;
        /// <summary>
        /// 咒法50点增加1历练
        /// </summary>
        public const float TREEEXP_FU_N = 50f;
        /// <summary>
        /// Besides its own use, the value 0.9 is written through this name into Quality2Txt,
        /// Quality2Color, mapSeasonPractice and mapNpcMakeRichData, so changing it also moves those
        /// table entries, even where they have nothing to do with practice.
        /// </summary>
        public const float GOD_PRACTIVE_COUNTDONW = 0.9f;

        /// <summary>
        /// Six ascending amounts; the fifth and sixth are equal, so both of the last two slots
        /// yield 10000.
        /// </summary>
        public static float[] TREEEXP_KILL = new float[] { 500f, 2000f, 3500f, 6000f, 10000f, 10000f };

        public const float FIGHTSKILL_HITCLOUD = 1f;
        /// <summary>
        /// Read by GetSchoolMaxNpc at index (int)level with no bounds check, so it needs one slot
        /// for every g_emSchoolLevel value that can be passed; an int value of 4 or more throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static int[] SchoolMaxNpc = new int[] { 12, 12, 24, 36 };
        /// <summary>
        /// Same layout and indexing as SchoolMaxNpc, read by GetSchoolMaxDNpc; the two arrays hold
        /// the same numbers but are separate instances, so editing one leaves the other unchanged.
        /// </summary>
        public static int[] SchoolMaxDNpc = new int[] { 12, 12, 24, 36 };

        public const int MAX_WALKABLE_COST = 100;

        /// <summary>
        /// Also written as a plain 20 into rows of mapPowerLevel2Data; GetSkillLevelDes gives its
        /// top band from 16 upward, below this cap.
        /// </summary>
        public const int MAX_SKILLLEVEL = 20;

        /// <summary>
        /// 心情值随机变化间隔
        /// </summary>
        public const float MOOD_RANDOM_INTERVAL = 60f;
        /// <summary>
        /// 能力值更新时间5秒
        /// </summary>
        public const float NPC_FEELING_INTERVAL = 5f;
        /// <summary>
        /// NPC感受半径4格
        /// </summary>
        public const float NPC_FEELING_RADIUS = 4f;
        /// <summary>
        /// 允许自动学习的道具数量
        /// </summary>
        public const int NPC_MEMERY_COUNT = 100;
        /// <summary>
        /// NPC因为伤势而下床休息的健康值（百分比）
        /// </summary>
        public const float NPC_LAYBEAD_HEALTH = 0.6f;
        /// <summary>
        /// 食物、休崇等中各值影响默认阀值。
        /// </summary>
        public const float NORMALWORK_VALUE = 24f;
        /// <summary>
        /// 修为更新速度16s
        /// </summary>
        public const float LINGDATA_UPDATE = 16f;
        /// <summary>
        /// npc尸体多久自动变成食物
        /// </summary>
        public const float NPC_CORPSETIME = 300f;
        /// <summary>
        /// NPC尸体多久被清理
        /// </summary>
        public const float NPC_BODYDESTROYTIME = 1800f;
        /// <summary>
        /// 超过时间自动退出location
        /// </summary>
        public const float MAPEXPLORSSTAYTIME = 120f;
        /// <summary>
        /// 亲信判断条件
        /// </summary>
        public const int DefectionDissatisfactionCount = 10;


        /// <summary>
        /// 60秒1次体力数据
        /// </summary>
        public const float JOB_CARRYWATER_COUNT = 60;

        /// <summary>
        /// NPC检查Stop时间
        /// </summary>
        public const float NPC_STOPCHECK_TIME = 3f;


        /// <summary>
        /// 积雪模板
        /// </summary>
        public const float SNOW_TEMPLATE = 1f;

        /// <summary>
        /// Reused as the -40 key of TemperatureDesc, where it is the lower edge of the cold band,
        /// so changing it shifts that band too.
        /// </summary>
        public const float SNOW_AUTO_TEMPLATE = -40f;

        /// <summary>
        /// 最多施展咒法数量
        /// </summary>
        public const int PRACTICE_ZHENFA_MAXCAST = 15;

        public const float PRACTICE_WORK_MINTIME = 60f;


        /// <summary>
        /// 1000 = 3天
        /// </summary>
        public const float PRACTICE_REFINING_BASEEXP = 1000f;
        /// <summary>
        /// 9600=8天
        /// </summary>
        public const float PRACTICE_SKILL_BASEEXP = 9600f;
        /// <summary>
        /// 25000=30天
        /// </summary>
        public const float PRACTICE_ZHUJI_COST = 25000f;

        /// <summary>
        /// 筑基100%基础速度
        /// </summary>
        public const float PRACTICE_ZHUJI_BASESPEED = 0.4f;


        /// <summary>
        /// 聚灵阵提升修炼上限比例
        /// </summary>
        public const float PRACTICE_GOLD_ADDLINGMAX_F = 0.01f;



        /// <summary>
        /// 聚灵阵提升修炼上限比例
        /// </summary>
        public const float PRACTICE_PRACTICEVALUE_ADDLINGMAX_F = 0.01f;

        /// <summary>
        /// 悟道消耗的历练值
        /// </summary>
        public const float PRACTICE_UNDERSTAND_COST = 500f;
        /// <summary>
        /// 修炼消耗的历练值
        /// </summary>
        public const float PRACTICE_PRACTICECOST = 0.2f;

        /// <summary>
        /// 闭关状态修炼消耗历练
        /// </summary>
        public const float PRACTICE_PRACTICECOST_CLOSEDOOR = 2f;
        /// <summary>
        /// 100%基础速度
        /// </summary>
        public const float PRACTICE_BASESPEED = 0.4f;

        /// <summary>
        /// 悟道基础增加领悟的速度
        /// </summary>
        public const float PRACTICE_UNDERSTAND_BASERATE = 0.03f;

        /// <summary>
        /// 同功法师徒心情情况下的速度
        /// </summary>
        public const float PRACTICE_MASTER_SAMEGONGSPEED = 1.5f;

        /// <summary>
        /// 通过技能交流的速度
        /// </summary>
        public const float PRACTICE_MASTER_SPEED = 1.2f;

        /// <summary>
        /// 炼丹炉周围1格都可以吸收灵气
        /// </summary>
        public const int PRACTICE_ABSORLING_RADIOUS = 1;

        /// <summary>
        /// 修炼灵气探测距离50格
        /// </summary>
        public const float PRACTICE_ABSORLING_TIME = 50f;

        /// <summary>
        /// 消息保留时间
        /// </summary>
        public const float MSG_KEEP_TIME = 120f;

        /// <summary>
        /// 跳跃障碍
        /// </summary>
        public const float NEEDFLY_DISTANCE = 15;

        /// <summary>
        /// 手部部位--工作交互点
        /// </summary>
        public const string BODYPART_RIGHTHAND = "RightMetacarpal";
        /// <summary>
        /// Left-hand partner of BODYPART_RIGHTHAND; the two forearm names below follow the same
        /// right and left pairing.
        /// </summary>
        public const string BODYPART_LEFTTHAND = "LeftMetacarpal";
        public const string BODYPART_RIGHTHANDARM = "RightRadiusAndUlna";
        public const string BODYPART_LEFTTHANDARM = "LeftRadiusAndUlna";

        /// <summary>
        /// 脚部2个: 左脚，右脚
        /// </summary>
        public const string BODYPART_LEFTFOOT = "LeftTibia";
        public const string BODYPART_RIGHTFOOT = "RightTibia";

        public const string BODYPART_GENITALS = "Genitals";


        public const string BODYPART_LEFTEYE = "LeftEye";

        public const string BODYPART_RIGHTEYE = "RightEye";

        /// <summary>
        /// 脑袋
        /// </summary>
        public const string BODYPART_FACE = "Face";

        /// <summary>
        /// 炼宝颜色
        /// </summary>
        public static Color FireColor = new Color(0.24f, 0.24f, 0.24f, 1f);

        /// <summary>
        /// 新弟子
        /// </summary>
        public const int EVENTID_NEWMASTER = 10003;
        /// <summary>
        /// 没有师父了
        /// </summary>
        public const int EVENTID_NOMASTER = 10004;
        /// <summary>
        /// 加入门派事件
        /// </summary>
        public const int EVENTID_JOINER = 10005;

        /// <summary>
        /// Lies in the same 100xx range as the other EVENTID constants and the ids in
        /// UnLockLevel2Event; none of these values repeat one another.
        /// </summary>
        public const int EVENTID_ENEMY = 10017;

        /// <summary>
        /// Skill names shown for disciples, indexed by (int)g_emNpcSkillType in GetSkillName; slot
        /// 0 is empty, and it differs from skilltxt only at slots 4 and 10. Every TFMgr.Get here
        /// runs once during static initialization, so the array keeps the text returned at that
        /// moment.
        /// </summary>
        private static string[] skilltxtDisciple = new string[] {
        string.Empty, TFMgr.Get("战斗"), TFMgr.Get("气感"), TFMgr.Get("处世"), TFMgr.Get("炼丹"), TFMgr.Get("烹饪"),
        TFMgr.Get("版筑"), TFMgr.Get("农耕"), TFMgr.Get("金石"), TFMgr.Get("雅艺"), TFMgr.Get("炼器"),
        TFMgr.Get("斗法"), TFMgr.Get("丹器"), TFMgr.Get("御器"), TFMgr.Get("术法"), TFMgr.Get("护体")};

        /// <summary>
        /// Skill names for other ranks with the same sixteen-slot layout as skilltxtDisciple;
        /// GetBackStoryLogicDesc also reads it through GetSkillName with the disciple flag false.
        /// </summary>
        private static string[] skilltxt = new string[] {
        string.Empty, TFMgr.Get("战斗"), TFMgr.Get("气感"), TFMgr.Get("处世"), TFMgr.Get("歧黄"), TFMgr.Get("烹饪"),
        TFMgr.Get("版筑"), TFMgr.Get("农耕"), TFMgr.Get("金石"), TFMgr.Get("雅艺"), TFMgr.Get("巧匠"),
        TFMgr.Get("斗法"), TFMgr.Get("丹器"), TFMgr.Get("御器"), TFMgr.Get("术法"), TFMgr.Get("护体")};

        /// <summary>
        /// Base property names indexed by (int)g_emNpcBasePropertyType in GetBasePropertyName; slot
        /// 5 holds an empty string, so a property with that int value is shown without a name.
        /// </summary>
        private static string[] functiontxt = new string[] {
            TFMgr.Get("神识"), TFMgr.Get("根骨"), TFMgr.Get("魅力"), TFMgr.Get("悟性"), TFMgr.Get("机缘"),
            string.Empty, TFMgr.Get("痛感"), TFMgr.Get("意识"), TFMgr.Get("经脉"), TFMgr.Get("移动"), TFMgr.Get("身手"), TFMgr.Get("感知")};

        /// <summary>
        /// Icon paths for disciples in the same slot order as skilltxtDisciple; slots 0 and 5 to 8
        /// are empty, so GetSkillIcon returns an empty path for those skill types.
        /// </summary>
        private static string[] skilliconDisciple = new string[] {
            string.Empty, "res/Sprs/ui/xrui_bg20", "res/Sprs/ui/xrui_bg21", "res/Sprs/ui/xrui_bg34", "res/Sprs/ui/xrui_bg40",
            string.Empty, string.Empty, string.Empty, string.Empty, "res/Sprs/ui/xrui_bg35",
            "res/Sprs/ui/xrui_bg39", "res/Sprs/ui/xrui_bg41", "res/Sprs/ui/xrui_bg23", "res/Sprs/ui/xrui_bg36", "res/Sprs/ui/xrui_bg37",
            "res/Sprs/ui/xrui_bg38"};

        /// <summary>
        /// Icon paths for other ranks; only slot 0 is empty, and slots 1, 2 and 11 to 15 hold the
        /// same paths as the disciple array.
        /// </summary>
        private static string[] skillicon = new string[] {
            string.Empty, "res/Sprs/ui/xrui_bg20", "res/Sprs/ui/xrui_bg21", "res/Sprs/ui/xrui_bg15", "res/Sprs/ui/xrui_bg14",
            "res/Sprs/ui/xrui_bg16", "res/Sprs/ui/xrui_bg18", "res/Sprs/ui/xrui_bg19", "res/Sprs/ui/xrui_bg13", "res/Sprs/ui/xrui_bg17",
            "res/Sprs/ui/xrui_bg12", "res/Sprs/ui/xrui_bg41", "res/Sprs/ui/xrui_bg23", "res/Sprs/ui/xrui_bg36", "res/Sprs/ui/xrui_bg37", "res/Sprs/ui/xrui_bg38" };

        /// <summary>
        /// Disciple skill descriptions, parallel slot for slot to skilltxtDisciple and returned by
        /// GetSkillDesc when its disciple flag is set.
        /// </summary>
        private static string[] skillDescDisciple = new string[] {
        string.Empty, TFMgr.Get( "影响战斗能力。"), TFMgr.Get( "影响角色灵气最大值。"), TFMgr.Get( "影响角色之间互动事件发生的概率，招募角色的概率等。"), TFMgr.Get( "影响炼丹时的速度，炼丹时的产量，炼丹时的成功率。"), TFMgr.Get( "影响烹饪速度，烹饪成功率等。"),
        TFMgr.Get( "影响建筑速度，建筑受伤时的概率等。"), TFMgr.Get( "影响种植作物速度，收获作物产量等。"), TFMgr.Get( "影响采掘速度，采掘产量等。"), TFMgr.Get( "影响制作物品品质等。"), TFMgr.Get( "影响炼器时的速度，炼器产品的质量，炼器成功率以及炼器品阶加成。"),
        TFMgr.Get( "影响进入内门时，御物，术法，护体的初始等级。"), TFMgr.Get( "影响岐黄，巧匠技巧，在进入内门时转化为炼丹，炼器的比例。"), TFMgr.Get( "影响角色驾驭法宝的能力。"), TFMgr.Get( "影响角色施展咒法的能力。"), TFMgr.Get( "影响角色灵气抵挡伤害的能力。") };


        /// <summary>
        /// Descriptions for other ranks, parallel to skilltxt; slots 4 and 10 differ from the
        /// disciple texts along with the differing skill names.
        /// </summary>
        private static string[] skillDesc = new string[] {
        string.Empty,TFMgr.Get("影响战斗能力。"), TFMgr.Get("影响角色灵气最大值。"), TFMgr.Get("影响角色之间互动事件发生的概率，招募角色的概率等。"), TFMgr.Get("影响制药速度，治疗外门伤的疗效等"), TFMgr.Get("影响烹饪速度，烹饪成功率等。"),
        TFMgr.Get("影响建筑速度，建筑受伤时的概率等。"), TFMgr.Get("影响种植作物速度，收获作物产量等。"), TFMgr.Get("影响采掘速度，采掘产量等。"), TFMgr.Get("影响制作物品品质等。"), TFMgr.Get("影响制作物品速度，制作物品品质等。"),
        TFMgr.Get("影响进入内门时，御物，术法，护体的初始等级。"),  TFMgr.Get("影响岐黄，巧匠技巧，在进入内门时转化为炼丹，炼器的比例。"), TFMgr.Get("影响角色驾驭法宝的能力。"),  TFMgr.Get("影响角色施展咒法的能力。"), TFMgr.Get("影响角色灵气抵挡伤害的能力。") };

        /// <summary>
        /// Season names with an empty slot 0, so the real seasons sit at indexes 1 to 4.
        /// </summary>
        public static string[] sessontxt = new string[] {
            string.Empty,TFMgr.Get("春"), TFMgr.Get("夏"), TFMgr.Get("秋"), TFMgr.Get("冬")};

        /// <summary>
        /// 新手引导分红蓝双方四个npc
        /// </summary>
        public static List<string[]> NewbeeNpcs = new List<string[]>
        {
        new string[]{ "2", TFMgr.Get("秋"), TFMgr.Get("思") },
        new string[]{ "1", TFMgr.Get("长孙"), TFMgr.Get("山") },
        
        new string[]{ "1", TFMgr.Get("闻人"), TFMgr.Get("玉") },
        new string[]{ "2", TFMgr.Get("隋"), TFMgr.Get("文烟") }
        };
        /// <summary>
        /// Six colors read by GetElementColor at (int)kind - 1, so element kinds with int values 1
        /// to 6 map to slots 0 to 5; the None kind is answered before this array is reached.
        /// </summary>
        private static Color[] ElementColors = new Color[]
      {
        GameUlt.HtmlString2Color("#FFCC00FF"),
        GameUlt.HtmlString2Color("#006600FF"),
        GameUlt.HtmlString2Color("#0099FFFF"),
        GameUlt.HtmlString2Color("#CC0000FF"),
        GameUlt.HtmlString2Color("#666600FF"),
        GameUlt.HtmlString2Color("#FFFFFFFF")
      };


        /// <summary>
        /// Seven colors, the same count as the ranks keyed in FengshuiTxts.
        /// </summary>
        public static Color[] FengshuiColors = new Color[]
        {
        GameUlt.HtmlString2Color("#FFFFFFFF"),
        GameUlt.HtmlString2Color("#009900FF"),
        GameUlt.HtmlString2Color("#1AA100FF"),
        GameUlt.HtmlString2Color("#9AFF9AFF"),
        GameUlt.HtmlString2Color("#FFF92BFF"),
        GameUlt.HtmlString2Color("#FF8211FF"),
        GameUlt.HtmlString2Color("#FF0000FF")
        };
        /// <summary>
        /// NPC的工作描述
        /// </summary>
        public static Dictionary<g_emBehaviourWorkKind, string> workBehaviourDesc = new Dictionary<g_emBehaviourWorkKind, string>
      {
        {
	        g_emBehaviourWorkKind.Build,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n移除地板\n拆除建筑\n修理建筑\n移动和安装建筑\n建造建筑\n搬运建筑原料")
        },
        {
	        g_emBehaviourWorkKind.Care,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n搬人上床\n照顾病人")
        },
        {
	        g_emBehaviourWorkKind.Carry,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n祭祀\n搬人上床\n搬运燃料\n埋葬\n搬运角色\n挑水\n搬运物品\n搬运生产原料\n打扫地面")
        },
        {
	        g_emBehaviourWorkKind.Clean,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n扫地")
        },
        {
	        g_emBehaviourWorkKind.Cooking,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n烹饪\n搬运烹饪原料")
        },
        {
	        g_emBehaviourWorkKind.Cutoff,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n劈柴\n搬运劈柴原料\n砍伐树木\n割除植物")
        },
        {
	        g_emBehaviourWorkKind.Handwork,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n切石\n搬运切石原料\n手工制造\n搬运手工原料")
        },
        {
	        g_emBehaviourWorkKind.Hunting,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n屠宰\n狩猎\n探索")
        },
        {
	        g_emBehaviourWorkKind.Mine,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n开采矿石")
        },
        {
	        g_emBehaviourWorkKind.OutFire,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n灭火")
        },
        {
	        g_emBehaviourWorkKind.Plant,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n收获植物\n种植植物")
        },
        {
	        g_emBehaviourWorkKind.Rest,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n上床休养")
        },
        {
	        g_emBehaviourWorkKind.Sew,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n制作衣物\n搬运衣物原材料")
        },
        {
	        g_emBehaviourWorkKind.Smithing,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n锻造物品\n搬运锻造原料")
        },
        {
	        g_emBehaviourWorkKind.Treat,
	        TFMgr.Get("[color=#9e6404]相关工作：[/color]\n治疗普通疾病\n制药")
        }
      };

        /// <summary>
        /// Read by GetWorkName through the dictionary indexer, so a work kind without an entry
        /// throws KeyNotFoundException. Carry and Clean share one label, and Xiulian has a label
        /// here but no entry in workBehaviourDesc.
        /// </summary>
        private static Dictionary<g_emBehaviourWorkKind, string> workBehaviourtxt = new Dictionary<g_emBehaviourWorkKind, string>
      {
        {
	        g_emBehaviourWorkKind.Build,
	        TFMgr.Get("筑工")
        },
        {
	        g_emBehaviourWorkKind.Care,
	        TFMgr.Get("照顾")
        },
        {
	        g_emBehaviourWorkKind.Carry,
	        TFMgr.Get("苦力")
        },
        {
	        g_emBehaviourWorkKind.Clean,
	        TFMgr.Get("苦力")
        },
        {
	        g_emBehaviourWorkKind.Cooking,
	        TFMgr.Get("膳夫")
        },
        {
	        g_emBehaviourWorkKind.Cutoff,
	        TFMgr.Get("木客")
        },
        {
	        g_emBehaviourWorkKind.Handwork,
	        TFMgr.Get("巧匠")
        },
        {
	        g_emBehaviourWorkKind.Hunting,
	        TFMgr.Get("猎户")
        },
        {
	        g_emBehaviourWorkKind.Mine,
	        TFMgr.Get("石工")
        },
        {
	        g_emBehaviourWorkKind.OutFire,
	        TFMgr.Get("救灾")
        },
        {
	        g_emBehaviourWorkKind.Plant,
	        TFMgr.Get("农人")
        },
        {
	        g_emBehaviourWorkKind.Rest,
	        TFMgr.Get("休养")
        },
        {
	        g_emBehaviourWorkKind.Sew,
	        TFMgr.Get("衣匠")
        },
        {
	        g_emBehaviourWorkKind.Smithing,
	        TFMgr.Get("铁匠")
        },
        {
	        g_emBehaviourWorkKind.Treat,
	        TFMgr.Get("郎中")
        },
        {
	        g_emBehaviourWorkKind.Xiulian,
	        TFMgr.Get("筑基")
        }
      };

        /// <summary>
        /// Item label names, read by GetItemLalbeName and by GetItemCostDataName after it parses a
        /// tag; a label missing here throws KeyNotFoundException on lookup.
        /// </summary>
        private static Dictionary<g_emItemLable, string> ItemLabletxt = new Dictionary<g_emItemLable, string>
      {
        {
	        g_emItemLable.Wood,
	        TFMgr.Get("木材")
        },
        {
	        g_emItemLable.WoodBlock,
	        TFMgr.Get("木料")
        },
        {
	        g_emItemLable.Rock,
	        TFMgr.Get("石头")
        },
        {
	        g_emItemLable.RockBlock,
	        TFMgr.Get("石块")
        },
        {
	        g_emItemLable.Metal,
	        TFMgr.Get("金属")
        },
        {
	        g_emItemLable.Plant,
	        TFMgr.Get("植物")
        },
        {
	        g_emItemLable.PlantProduct,
	        TFMgr.Get("植物产物")
        },
        {
	        g_emItemLable.Ingredient,
	        TFMgr.Get("食物原料")
        },
        {
	        g_emItemLable.Meat,
	        TFMgr.Get("肉类")
        },
        {
	        g_emItemLable.Leather,
	        TFMgr.Get("皮毛")
        },
        {
	        g_emItemLable.Cloth,
	        TFMgr.Get("布")
        },
        {
	        g_emItemLable.Bone,
	        TFMgr.Get("骨骼")
        },
        {
	        g_emItemLable.LeftoverMaterial,
	        TFMgr.Get("角料")
        },
        {
	        g_emItemLable.Weapon,
	        TFMgr.Get("武器")
        },
        {
	        g_emItemLable.FightFabao,
	        TFMgr.Get("法宝")
        },
        {
	        g_emItemLable.TreasureFabao,
	        TFMgr.Get("宝物")
        },
        {
	        g_emItemLable.Hat,
	        TFMgr.Get("披风")
        },
        {
	        g_emItemLable.Clothes,
	        TFMgr.Get("衣服")
        },
        {
	        g_emItemLable.Trousers,
	        TFMgr.Get("裤子")
        },
        {
	        g_emItemLable.Food,
	        TFMgr.Get("食物")
        },
        {
	        g_emItemLable.Drug,
	        TFMgr.Get("药物")
        },
        {
	        g_emItemLable.Dan,
	        TFMgr.Get("灵丹")
        },
        {
	        g_emItemLable.Spell,
	        TFMgr.Get("符咒")
        },
        {
	        g_emItemLable.SpellPaper,
	        TFMgr.Get("符纸")
        },
        {
	        g_emItemLable.Tool,
	        TFMgr.Get("工具")
        },
        {
	        g_emItemLable.MetalBlock,
	        TFMgr.Get("金属锭")
        },
        {
	        g_emItemLable.Esoterica,
	        TFMgr.Get("秘籍")
        },
        {
	        g_emItemLable.LingStone,
	        TFMgr.Get("灵石")
        },
        {
	        g_emItemLable.Garbage,
	        TFMgr.Get("垃圾")
        },
        {
	        g_emItemLable.Other,
	        TFMgr.Get("其他")
        },
        {
	        g_emItemLable.SoulCrystal,
	        TFMgr.Get("珀")
        }
      };

        /// <summary>
        /// Prestige rank names; Rank0 and Rank01 share the same text. readonly only fixes the
        /// dictionary reference, so entries can still be added or changed.
        /// </summary>
        public static readonly Dictionary<g_emPrestigeRank, string> PrestigeTxts = new Dictionary<g_emPrestigeRank, string>
      {
        {
	        g_emPrestigeRank.None,
	        TFMgr.Get("正邪未明")
        },
        {
	        g_emPrestigeRank.Rank13,
	        TFMgr.Get("正道魁首")
        },
        {
	        g_emPrestigeRank.Rank12,
	        TFMgr.Get("正道中流")
        },
        {
	        g_emPrestigeRank.Rank11,
	        TFMgr.Get("名门正派")
        },
        {
	        g_emPrestigeRank.Rank0,
	        TFMgr.Get("亦正亦邪")
        },
        {
	        g_emPrestigeRank.Rank01,
	        TFMgr.Get("亦正亦邪")
        },
        {
	        g_emPrestigeRank.Rank21,
	        TFMgr.Get("邪门歪道")
        },
        {
	        g_emPrestigeRank.Rank22,
	        TFMgr.Get("邪道砥柱")
        },
        {
	        g_emPrestigeRank.Rank23,
	        TFMgr.Get("魔门巨擘")
        }
      };

        /// <summary>
        /// Per room kind, a display name, a facing direction and a facing description; rooms that
        /// share a Dir also share the same Desc text, so a change to one field of an entry should
        /// be matched in the other.
        /// </summary>
        public static readonly Dictionary<g_emRoomKind, RoomKindData> m_RoomKindData = new Dictionary<g_emRoomKind, RoomKindData>
        {
            {
                g_emRoomKind.AncestorRoom,
                new RoomKindData
                {
                    Name = TFMgr.Get("祖师殿"),
                    Dir = g_emThingDir.Down,
                    Desc = TFMgr.Get("坐北朝南")
                }
            },
            {
                g_emRoomKind.BaoRoom,
                new RoomKindData
                {
                    Name = TFMgr.Get("炼宝阁"),
                    Dir = g_emThingDir.Right,
                    Desc = TFMgr.Get("坐西朝东")
                }
            },
            {
                g_emRoomKind.BedRoom,
                new RoomKindData
                {
                    Name = TFMgr.Get("卧房"),
                    Dir = g_emThingDir.Down,
                    Desc = TFMgr.Get("坐北朝南")
                }
            },
            {
                g_emRoomKind.DanRoom,
                new RoomKindData
                {
                    Name = TFMgr.Get("炼丹房"),
                    Dir = g_emThingDir.Right,
                    Desc = TFMgr.Get("坐西朝东")
                }
            },
            {
                g_emRoomKind.Kitchen,
                new RoomKindData
                {
                    Name = TFMgr.Get("厨房"),
                    Dir = g_emThingDir.Left,
                    Desc = TFMgr.Get("坐东朝西")
                }
            },
            {
                g_emRoomKind.StorageRoom,
                new RoomKindData
                {
                    Name = TFMgr.Get("仓库"),
                    Dir = g_emThingDir.Up,
                    Desc = TFMgr.Get("坐南朝北")
                }
            },
            {
                g_emRoomKind.WorkRoom,
                new RoomKindData
                {
                    Name = TFMgr.Get("工坊"),
                    Dir = g_emThingDir.Right,
                    Desc = TFMgr.Get("坐西朝东")
                }
            }
        };

        /// <summary>
        /// Six base property descriptions with no keys, so entries are found only by position and
        /// must keep their order.
        /// </summary>
        public static List<string> BasePDesc = new List<string>
      {
        TFMgr.Get("角色对外界的探查与反馈的能力，影响角色的视野，以及需要精细工作的效率等属性。"),
        TFMgr.Get("角色身体的强度，影响角色的寿命，抗寒抗热，以及与体力相关的效率等属性。"),
        TFMgr.Get("角色获取他人好感的能力，包括外在容貌与内在气质，影响角色的社交能力。"),
        TFMgr.Get("角色思考的能力，影响角色的学习速度等属性。"), TFMgr.Get("角色受上天眷顾的程度，影响角色概率相关的属性。"),
        TFMgr.Get("角色在修炼上的潜在能力。潜力与角色的年龄与个人经历有关，无法被改变。")
      };

        /// <summary>
        /// Display names for each practice resource type, keyed by enum.
        /// </summary>
        public static Dictionary<g_emPracticeResourceType, string> PracticeResourcTxts = new Dictionary<g_emPracticeResourceType, string>
      {
        {
	        g_emPracticeResourceType.Ling,
	        TFMgr.Get("灵气")
        },
        {
	        g_emPracticeResourceType.Experience,
	        TFMgr.Get("历练值")
        },
        {
	        g_emPracticeResourceType.Understand,
	        TFMgr.Get("领悟值")
        },
        {
	        g_emPracticeResourceType.Stage,
	        TFMgr.Get("修为")
        },
        {
	        g_emPracticeResourceType.Age,
	        TFMgr.Get("寿元")
        }
      };

        /// <summary>
        /// Body part kind names; Virtual reuses the Flesh text.
        /// </summary>
        public static Dictionary<g_emBodyPartKind, string> BodyPartTxt = new Dictionary<g_emBodyPartKind, string>
      {
        {
	        g_emBodyPartKind.Any,
            TFMgr.Get("任意")
        },
        {
	        g_emBodyPartKind.Bone,
            TFMgr.Get("骨骼") 
        },
        {
	        g_emBodyPartKind.Flesh,
	        TFMgr.Get("皮肉")
        },
        {
	        g_emBodyPartKind.Meridian,
	        TFMgr.Get("经脉")
        },
        {
	        g_emBodyPartKind.Organ,
	         TFMgr.Get("器官")
        },
        {
	        g_emBodyPartKind.Virtual,
	        TFMgr.Get("皮肉")
        }
      };

        /// <summary>
        /// Time plan labels wrapped in parentheses; None maps to an empty string rather than being
        /// absent.
        /// </summary>
        public static Dictionary<g_emTimePlanning, string> TimePlanTxt = new Dictionary<g_emTimePlanning, string>
      {
        {
	        g_emTimePlanning.Eat,
	        TFMgr.Get("(吃饭)")
        },
        {
	        g_emTimePlanning.Practice,
	        TFMgr.Get("(练功)")
        },
        {
	        g_emTimePlanning.Sleep,
	        TFMgr.Get("(睡觉)")
        },
        {
	        g_emTimePlanning.None,
	        string.Empty
        }
      };


        /// <summary>
        /// Names for every cultivation stage from None to God2; GetGongStageLevel only ever
        /// produces Qi through God.
        /// </summary>
        public static Dictionary<g_emGongStageLevel, string> GongStageLevelTxt = new Dictionary<g_emGongStageLevel, string>
      {
        {
	        g_emGongStageLevel.None,
	        TFMgr.Get("无")
        },
        {
	        g_emGongStageLevel.Qi,
	        TFMgr.Get("练气期")
        },
        {
	        g_emGongStageLevel.Dan1,
	        TFMgr.Get("结丹期")
        },
        {
	        g_emGongStageLevel.Dan2,
	        TFMgr.Get("金丹期")
        },
        {
	        g_emGongStageLevel.God,
	        TFMgr.Get("元神期")
        },
        {
	        g_emGongStageLevel.God2,
	        TFMgr.Get("在世真仙")
        }
      };

        /// <summary>
        /// Activity text for each esoterica type, keyed by enum.
        /// </summary>
        public static Dictionary<g_emEsotericaType, string> EsotercaKindDesc = new Dictionary<g_emEsotericaType, string>
      {
        {
	        g_emEsotericaType.Fabao,
	        TFMgr.Get("练习御物")
        },
        {
	        g_emEsotericaType.Gong,
	        TFMgr.Get("练习功法")
        },
        {
	        g_emEsotericaType.Refining,
	        TFMgr.Get("炼制法宝")
        },
        {
	        g_emEsotericaType.Skill,
	        TFMgr.Get("练习术法")
        },
        {
	        g_emEsotericaType.Art,
	        TFMgr.Get("进行调心")
        },
        {
	        g_emEsotericaType.Barrier,
	        TFMgr.Get("练习护体")
        },
        {
	        g_emEsotericaType.Dan,
	        TFMgr.Get("炼制丹药")
        }
      };

        /// <summary>
        /// Twenty-four topic words; RandomTalk picks one with equal chance.
        /// </summary>
        private static string[] talktxts = new string[]
      {
        TFMgr.Get("食物"), TFMgr.Get("男人"), TFMgr.Get("女人"), TFMgr.Get("修炼"), TFMgr.Get("过往"), TFMgr.Get("美景"), 
        TFMgr.Get("动物"), TFMgr.Get("功法"), TFMgr.Get("战斗"), TFMgr.Get("气感"), TFMgr.Get("厨艺"), TFMgr.Get("农事"),  
        TFMgr.Get("玄学"), TFMgr.Get("邪教"), TFMgr.Get("正派"), TFMgr.Get("秘密"), TFMgr.Get("天气"), TFMgr.Get("门派"),  
        TFMgr.Get("阵法"), TFMgr.Get("昨天"), TFMgr.Get("爱好"), TFMgr.Get("猫"), TFMgr.Get("狗"), TFMgr.Get("早饭")
      };

        /// <summary>
        /// Element names including None and Chaos, keyed by enum rather than by the int values used
        /// in the element maps below.
        /// </summary>
        public static Dictionary<g_emElementKind, string> Element2Txt = new Dictionary<g_emElementKind, string>
      {
        {
	        g_emElementKind.None,
	        TFMgr.Get("无")
        },
        {
	        g_emElementKind.Jin,
	        TFMgr.Get("金")
        },
        {
	        g_emElementKind.Mu,
	        TFMgr.Get("木")
        },
        {
	        g_emElementKind.Shui,
	        TFMgr.Get("水")
        },
        {
	        g_emElementKind.Huo,
	        TFMgr.Get("火")
        },
        {
	        g_emElementKind.Tu,
	        TFMgr.Get("土")
        },
        {
	        g_emElementKind.Chaos,
	        TFMgr.Get("混元")
        }
      };

        /// <summary>
        /// Mind state names for states 0 to 7; 0 and 1 share one text, as do 6 and 7. The other
        /// MindState2 tables use these same eight keys, except MindState2Job, which stops at 3.
        /// </summary>
        public static Dictionary<int, string> MindState2Txt = new Dictionary<int, string>
      {
        {
	        0,
	       TFMgr.Get("心境崩溃")
        },
        {
	        1,
	        TFMgr.Get("心境崩溃")
        },
        {
	        2,
	        TFMgr.Get("心境不稳")
        },
        {
	        3,
	        TFMgr.Get("心境中正")
        },
        {
	        4,
	        TFMgr.Get("心境圆润")
        },
        {
	        5,
	        TFMgr.Get("心境通明")
        },
        {
	        6,
	       TFMgr.Get("心境无暇")
        },
        {
	        7,
	        TFMgr.Get("心境无暇")
        }
      };

        /// <summary>
        /// Score thresholds listed high to low; read as bands through GetValueByMap, a score of 500
        /// passes the three large keys and meets 130, giving 3, a score of 50 gives 1, and anything
        /// under 10 gives 0.
        /// </summary>
        public static Dictionary<float, int> UnLockScore2Level = new Dictionary<float, int>
      {
        {
	        3000000f,
	        6
        },
        {
	        2000000f,
	        5
        },
        {
	        1000000f,
	        4
        },
        {
	        130f,
	        3
        },
        {
	        10f,
	        1
        },
        {
	        0f,
	        0
        }
      };

        /// <summary>
        /// Unlock level to event id for levels 1 to 6; level 0 has no entry, so an indexer lookup
        /// with 0 throws.
        /// </summary>
        public static Dictionary<int, int> UnLockLevel2Event = new Dictionary<int, int>
      {
        {
	        1,
	        10007
        },
        {
	        2,
	        10008
        },
        {
	        3,
	        10009
        },
        {
	        4,
	        10000
        },
        {
	        5,
	        10001
        },
        {
	        6,
	        10002
        }
      };

        /// <summary>
        /// Six rates indexed by level 0 to 5, climbing by 0.2 steps to 0.6 and then reaching 1 at
        /// index 4 and staying there.
        /// </summary>
        public static List<float> NpcLevel2TitleRate = new List<float>
      {
        0f,
        0.2f,
        0.4f,
        0.6f,
        1f,
        1f
      };

        /// <summary>
        /// Title names in the same six slots as NpcLevel2TitleRate, so the two lists must grow or
        /// shrink together.
        /// </summary>
        public static List<string> NpcLevel2TitleName = new List<string>
      {
        TFMgr.Get("弟子"),
        TFMgr.Get("弟子"),
        TFMgr.Get("弟子"),
        TFMgr.Get("精英"),
        TFMgr.Get("长老"),
        TFMgr.Get("长老")
      };

        /// <summary>
        /// Raw int values of g_emItemLable that CheckLableHasQuality treats as having quality;
        /// Contains ignores order, so the trailing 23 then 22 order has no effect.
        /// </summary>
        private static List<int> sLableHasQ = new List<int>
      {
        13,
        14,
        15,
        16,
        17,
        18,
        23,
        22
      };


        /// <summary>
        /// 临时待生成描述字符串
        /// </summary>
        public static string TempDesc;

        /// <summary>
        /// Five colors chosen by GetRateColor at rate / 3, so each color covers three consecutive
        /// rate values.
        /// </summary>
        public static Color[] RateColors = new Color[5]
      {
        Color.white,
        GameUlt.HtmlString2Color("#00c400"),
        GameUlt.HtmlString2Color("#0099cc"),
        new Color(0.785f, 0f, 1f),
        GameUlt.HtmlString2Color("#FF8B00")
      };

        /// <summary>
        /// Each entry pairs a display name with a resource path; the first entry has an empty path.
        /// </summary>
        public static List<string[]> CameraEffect = new List<string[]>
      {
        new string[2]
        {
            TFMgr.Get("无滤镜"),
	        string.Empty
        },
        new string[2]
        {
            TFMgr.Get("岁月"),
	        "Camera/1800"
        },
        new string[2]
        {
            TFMgr.Get("铭记"),
	        "Camera/Brannan"
        },
        new string[2]
        {
            TFMgr.Get("幽冥"),
	        "Camera/Haunted"
        },
        new string[2]
        {
            TFMgr.Get("水墨"),
	        "Camera/Inkwell"
        },
        new string[2]
        {
            TFMgr.Get("人间"),
	        "Camera/Kelvin"
        },
        new string[2]
        {
            TFMgr.Get("红尘"),
	        "Camera/Mexico"
        },
        new string[2]
        {
            TFMgr.Get("缥缈"),
	        "Camera/Morning"
        },
        new string[2]
        {
            TFMgr.Get("古卷"),
	        "Camera/Parchment"
        },
        new string[2]
        {
            TFMgr.Get("日升"),
	        "Camera/Rise"
        },
        new string[2]
        {
            TFMgr.Get("夏意"),
	        "Camera/Summer"
        },
        new string[2]
        {
            TFMgr.Get("妙趣"),
	        "Camera/Wonder"
        }
      };

        /// <summary>
        /// Skill types whose experience GetSkillDesc always replaces with the none text instead of
        /// current and max values.
        /// </summary>
        private static List<g_emNpcSkillType> noexp = new List<g_emNpcSkillType>
      {
        g_emNpcSkillType.Fight,
        g_emNpcSkillType.Qi,
        g_emNpcSkillType.DouFa,
        g_emNpcSkillType.DanQi,
        g_emNpcSkillType.Fabao,
        g_emNpcSkillType.FightSkill,
        g_emNpcSkillType.Barrier
      };

        /// <summary>
        /// Skill types whose experience is hidden only when the npc is a disciple.
        /// </summary>
        private static List<g_emNpcSkillType> Dnoexp = new List<g_emNpcSkillType>
      {
        g_emNpcSkillType.Medicine,
        g_emNpcSkillType.Manual
      };

        /// <summary>
        /// 一些临时的文字替换空间
        /// </summary>
        public static Dictionary<string, string> TempFixedDec = new Dictionary<string, string>();

        /// <summary>
        /// Fengshui rank names from None through Worst.
        /// </summary>
        public static Dictionary<g_emFengshuiRank, string> FengshuiTxts = new Dictionary<g_emFengshuiRank, string>
      {
        {
	        g_emFengshuiRank.None,
	        TFMgr.Get("无")
        },
        {
	        g_emFengshuiRank.Best,
	        TFMgr.Get("大吉")
        },
        {
	        g_emFengshuiRank.VeryGood,
	        TFMgr.Get("吉")
        },
        {
	        g_emFengshuiRank.Good,
	        TFMgr.Get("小吉")
        },
        {
	        g_emFengshuiRank.Bad,
	        TFMgr.Get("小凶")
        },
        {
	        g_emFengshuiRank.VeryBad,
	        TFMgr.Get("凶")
        },
        {
	        g_emFengshuiRank.Worst,
	        TFMgr.Get("大凶")
        }
      };

        /// <summary>
        /// School-scale names for the same ranks and in the same order as FengshuiTxts.
        /// </summary>
        public static Dictionary<g_emFengshuiRank, string> SchoolFengshuiTxts = new Dictionary<g_emFengshuiRank, string>
      {
        {
	        g_emFengshuiRank.None,
	        TFMgr.Get("无")
        },
        {
	        g_emFengshuiRank.Best,
	        TFMgr.Get("仙家洞天")
        },
        {
	        g_emFengshuiRank.VeryGood,
	        TFMgr.Get("修行宝地")
        },
        {
	        g_emFengshuiRank.Good,
	        TFMgr.Get("灵秀之地")
        },
        {
	        g_emFengshuiRank.Bad,
	        TFMgr.Get("冲煞之所")
        },
        {
	        g_emFengshuiRank.VeryBad,
	        TFMgr.Get("逆运之局")
        },
        {
	        g_emFengshuiRank.Worst,
	        TFMgr.Get("九幽绝地")
        }
      };

        /// <summary>
        /// Names for the three school levels; the max-npc arrays above have four slots.
        /// </summary>
        public static Dictionary<g_emSchoolLevel, string> SchoolLevelTxts = new Dictionary<g_emSchoolLevel, string>
      {
        {
	        g_emSchoolLevel.Zhai,
	        TFMgr.Get("山寨")
        },
        {
	        g_emSchoolLevel.Pai,
	        TFMgr.Get("门派")
        },
        {
	        g_emSchoolLevel.Dong,
	        TFMgr.Get("洞天")
        }
      };

        /// <summary>
        /// Pairs each element int with another: 1 goes to 3, 3 to 2, 2 to 4, 4 to 5 and 5 back to
        /// 1, forming one closed cycle, and 6 maps to 0. CheckElementRelation looks up the second
        /// argument's int here and reports Born when the result equals the first argument's int.
        /// </summary>
        public static Dictionary<int, int> ElementBornMap = new Dictionary<int, int>
      {
        {
	        1,
	        3
        },
        {
	        3,
	        2
        },
        {
	        2,
	        4
        },
        {
	        4,
	        5
        },
        {
	        5,
	        1
        },
        {
	        6,
	        0
        }
      };

        /// <summary>
        /// Inverse of ElementBornMap with every pair swapped, so following one map and then the
        /// other returns the starting int, for example 1 to 3 and 3 back to 1; key 6 still maps to
        /// 0.
        /// </summary>
        public static Dictionary<int, int> ReverseElementBornMap = new Dictionary<int, int>
      {
        {
	        3,
	        1
        },
        {
	        2,
	        3
        },
        {
	        4,
	        2
        },
        {
	        5,
	        4
        },
        {
	        1,
	        5
        },
        {
	        6,
	        0
        }
      };

        /// <summary>
        /// A second cycle over the same five ints, 1 to 2 to 5 to 3 to 4 and back to 1, with 6
        /// mapped to 0; CheckElementRelation reports Contrary when the second argument's entry
        /// equals the first argument's int.
        /// </summary>
        public static Dictionary<int, int> ElementContraryMap = new Dictionary<int, int>
      {
        {
	        1,
	        2
        },
        {
	        2,
	        5
        },
        {
	        5,
	        3
        },
        {
	        3,
	        4
        },
        {
	        4,
	        1
        },
        {
	        6,
	        0
        }
      };

        /// <summary>
        /// Inverse of ElementContraryMap, built by swapping each pair the same way
        /// ReverseElementBornMap inverts ElementBornMap.
        /// </summary>
        public static Dictionary<int, int> ReverseElementContraryMap = new Dictionary<int, int>
      {
        {
	        2,
	        1
        },
        {
	        5,
	        2
        },
        {
	        3,
	        5
        },
        {
	        4,
	        3
        },
        {
	        1,
	        4
        },
        {
	        6,
	        0
        }
      };


        /// <summary>
        /// Work kinds that have a linked skill; Carry, Care, Clean, Cutoff, OutFire, Rest and
        /// Xiulian have no entry, so an indexer lookup for them throws KeyNotFoundException.
        /// Smithing, Sew and Handwork all feed the Manual skill.
        /// </summary>
        public static Dictionary<g_emBehaviourWorkKind, g_emNpcSkillType> BehaviourLinkSkill= new Dictionary<g_emBehaviourWorkKind, g_emNpcSkillType>
      {
        {
	        g_emBehaviourWorkKind.Treat,
	        g_emNpcSkillType.Medicine
        },
        {
	        g_emBehaviourWorkKind.Cooking,
	        g_emNpcSkillType.Cooking
        },
        {
	        g_emBehaviourWorkKind.Build,
	        g_emNpcSkillType.Building
        },
        {
	        g_emBehaviourWorkKind.Plant,
	        g_emNpcSkillType.Farming
        },
        {
	        g_emBehaviourWorkKind.Mine,
	        g_emNpcSkillType.Mining
        },
        {
	        g_emBehaviourWorkKind.Smithing,
	        g_emNpcSkillType.Manual
        },
        {
	        g_emBehaviourWorkKind.Sew,
	        g_emNpcSkillType.Manual
        },
        {
	        g_emBehaviourWorkKind.Handwork,
	        g_emNpcSkillType.Manual
        },
        {
	        g_emBehaviourWorkKind.Hunting,
	        g_emNpcSkillType.Fight
        }
      };

        /// <summary>
        /// Production kind to the work kind that performs it; StoneWork shares Handwork,
        /// RefiningDan shares Treat with DrugProduct, Sacrifice goes to Carry, and None maps to
        /// None.
        /// </summary>
        public static Dictionary<g_emProduceKind, g_emBehaviourWorkKind> ProdeceLinkWork = new Dictionary<g_emProduceKind, g_emBehaviourWorkKind>
      {
        {
	        g_emProduceKind.None,
	        g_emBehaviourWorkKind.None
        },
        {
            g_emProduceKind.Cooking,
	        g_emBehaviourWorkKind.Cooking
        },
        {
	        g_emProduceKind.DrugProduct,
	        g_emBehaviourWorkKind.Treat
        },
        {
	        g_emProduceKind.Handwork,
	        g_emBehaviourWorkKind.Handwork
        },
        {
	        g_emProduceKind.Sew,
	        g_emBehaviourWorkKind.Sew
        },
        {
	        g_emProduceKind.Smithing,
	        g_emBehaviourWorkKind.Smithing
        },
        {
	        g_emProduceKind.StoneWork,
	        g_emBehaviourWorkKind.Handwork
        },
        {
	        g_emProduceKind.CutWood,
	        g_emBehaviourWorkKind.Cutoff
        },
        {
	        g_emProduceKind.RefiningDan,
	        g_emBehaviourWorkKind.Treat
        },
        {
	        g_emProduceKind.Sacrifice,
	        g_emBehaviourWorkKind.Carry
        }
      };

        /// <summary>
        /// Six min and max pairs; new int[2] makes the first pair 0 and 0, and the last two rows
        /// are equal. There are as many rows as stages listed in GongStageLevelTxt.
        /// </summary>
        public static List<int[]> StageLevel2RandomSkillPoint = new List<int[]>
      {
        new int[2],
        new int[2]
        {
	        0, 5
        },
        new int[2]
        {
	        5, 20
        },
        new int[2]
        {
	        20, 50
        },
        new int[2]
        {
	        30, 75
        },
        new int[2]
        {
	        30, 75
        }
      };

     
        /// <summary>
        /// Groups item labels under item kinds; each of the 31 labels named in ItemLabletxt appears
        /// in exactly one group, with Tool, Garbage and Other under None.
        /// </summary>
        public static Dictionary<g_emItemKind, List<g_emItemLable>> ItemKindLinkLables = new Dictionary<g_emItemKind, List<g_emItemLable>>
      {
        {
	        g_emItemKind.Material,
	        new List<g_emItemLable>
	        {
		        g_emItemLable.Wood,
		        g_emItemLable.WoodBlock,
		        g_emItemLable.Rock,
		        g_emItemLable.RockBlock,
		        g_emItemLable.Metal,
		        g_emItemLable.MetalBlock,
		        g_emItemLable.Plant,
		        g_emItemLable.PlantProduct,
		        g_emItemLable.LeftoverMaterial,
		        g_emItemLable.Leather,
		        g_emItemLable.Cloth,
                g_emItemLable.Bone
	        }
        },
        {
	        g_emItemKind.Equipment,
	        new List<g_emItemLable>
	        {
                g_emItemLable.Weapon,
		        g_emItemLable.Hat,
                g_emItemLable.Clothes,
                g_emItemLable.Trousers
	        }
        },
        {
	        g_emItemKind.Consumable,
	        new List<g_emItemLable>
	        {
		        g_emItemLable.Food,
	            g_emItemLable.Meat,
	            g_emItemLable.Ingredient,
                g_emItemLable.Drug
	        }
        },
        {
	        g_emItemKind.Practice,
	        new List<g_emItemLable>
	        {
                g_emItemLable.SpellPaper,
		        g_emItemLable.SoulCrystal,
                g_emItemLable.Spell,
                g_emItemLable.Dan,
                g_emItemLable.LingStone,
                g_emItemLable.Esoterica,
		        g_emItemLable.FightFabao,
                g_emItemLable.TreasureFabao

	        }
        },
        {
	        g_emItemKind.None,
	        new List<g_emItemLable>
	        {
		        g_emItemLable.Tool,
		        g_emItemLable.Garbage,
		        g_emItemLable.Other
	        }
        }
      };

        /// <summary>
        /// Keys run from 3 down to -3 with three rates each; new float[3] leaves the -2 and -3 rows
        /// all zero, and the third column is zero in every row.
        /// </summary>
        public static Dictionary<int, float[]> LikeSocialContactRate = new Dictionary<int, float[]>
      {
        {
	        3,
	        new float[]
	        {
		        5f,
		        20f,
		        0f
	        }
        },
        {
	        2,
	        new float[]
	        {
		        3f,
		        10f,
		        0f
	        }
        },
        {
	        1,
	        new float[]
	        {
		        1f,
		        5f,
		        0f
	        }
        },
        {
	        0,
	        new float[]
	        {
		        0.5f,
		        3f,
		        0f
	        }
        },
        {
	        -1,
	        new float[]
	        {
		        0.1f,
		        1f,
		        0f
	        }
        },
        {
	        -2,
	        new float[3]
        },
        {
	        -3,
	        new float[3]
        }
      };

        /// <summary>
        /// Same 3 to -3 keys with two rates each, and both rates are equal in every row; -1 and
        /// below are all zero.
        /// </summary>
        public static Dictionary<int, float[]> LoverSocialContactRate = new Dictionary<int, float[]>
      {
        {
	        3,
	        new float[]
	        {
		        10f,
		        10f
	        }
        },
        {
	        2,
	        new float[]
	        {
		        5f,
		        5f
	        }
        },
        {
	        1,
	        new float[]
	        {
		        3f,
		        3f
	        }
        },
        {
	        0,
	        new float[]
	        {
		        1f,
		        1f
	        }
        },
        {
	        -1,
	        new float[2]
        },
        {
	        -2,
	        new float[2]
        },
        {
	        -3,
	        new float[2]
        }
      };

        /// <summary>
        /// Six weights per key from 3 to -3, and every row sums to exactly 100, so raising one
        /// column means lowering another to keep that total. Down the keys, the second column
        /// shrinks from 50 to 1, the fourth and fifth grow, and only -2 and -3 put weight in the
        /// sixth.
        /// </summary>
        public static Dictionary<int, float[]> SocialContactRate = new Dictionary<int, float[]>
      {
        {
	        3,
	        new float[]
	        {
		        40f,
		        50f,
		        9f,
		        1f,
		        0f,
		        0f
	        }
        },
        {
	        2,
	        new float[]
	        {
		        40f,
		        50f,
		        8f,
		        2f,
		        0f,
		        0f
	        }
        },
        {
	        1,
	        new float[]
	        {
		        50f,
		        40f,
		        4f,
		        4f,
		        2f,
		        0f
	        }
        },
        {
	        0,
	        new float[]
	        {
		        50f,
		        35f,
		        3f,
		        10f,
		        2f,
		        0f
	        }
        },
        {
	        -1,
	        new float[]
	        {
		        40f,
		        30f,
		        2f,
		        20f,
		        8f,
		        0f
	        }
        },
        {
	        -2,
	        new float[]
	        {
		        40f,
		        5f,
		        1f,
		        40f,
		        10f,
		        4f
	        }
        },
        {
	        -3,
	        new float[]
	        {
		        10f,
		        1f,
		        0f,
		        60f,
		        20f,
		        9f
	        }
        }
      };

        /// <summary>
        /// Four speeds for each mind state 0 to 7; the second and fourth values are equal in every
        /// row.
        /// </summary>
        public static Dictionary<int, float[]> MindStateChangeSpeeds = new Dictionary<int, float[]>
      {
        {
	        0,
	        new float[] { 0.01f, -0.2f, 0.01f, -0.2f }
        },
        {
	        1,
	        new float[] { 0.01f, -0.1f, 0.02f, -0.1f }
        },
        {
	        2,
	        new float[] { 0.1f, -0.1f, 0.2f, -0.1f }
        },
        {
	        3,
	        new float[] { 0f, -0.04f, 0.1f, -0.04f }
        },
        {
	        4,
	        new float[] { 0f, -0.03f, 0.05f, -0.03f }
        },
        {
	        5,
	        new float[] { 0f, -0.05f, 0.01f, -0.05f }
        },
        {
	        6,
	        new float[] { 0f, -0.02f, 0.001f, -0.02f }
        },
        {
	        7,
	        new float[] { -0.2f, -0.2f, 0f, -0.2f }
        }
      };

    
     
        /// <summary>
        /// Multiplier per mind state rising from 0.1 to 2. Keys 4 and 5 take their numbers from
        /// PRACTICE_MASTER_SPEED (1.2) and PRACTICE_MASTER_SAMEGONGSPEED (1.5), so editing those
        /// constants also changes this table and the other tables below that reuse them.
        /// </summary>
        public static Dictionary<int, float> MindState2TreeExp = new Dictionary<int, float>
      {
        {
	        0,
	        0.1f
        },
        {
	        1,
	        0.1f
        },
        {
	        2,
	        0.4f
        },
        {
	        3,
	        1f
        },
        {
	        4,
	        PRACTICE_MASTER_SPEED
        },
        {
	        5,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        6,
	        2f
        },
        {
	        7,
	        2f
        }
      };

        /// <summary>
        /// Same curve as MindState2TreeExp up to state 5, then held at 1.5 for states 6 and 7
        /// instead of rising to 2.
        /// </summary>
        public static Dictionary<int, float> MindState2PracticeSpeed = new Dictionary<int, float>
      {
        {
	        0,
	        0.1f
        },
        {
	        1,
	        0.1f
        },
        {
	        2,
	        0.4f
        },
        {
	        3,
	        1f
        },
        {
	        4,
	        PRACTICE_MASTER_SPEED
        },
        {
	        5,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        6,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        7,
	        PRACTICE_MASTER_SAMEGONGSPEED
        }
      };

        /// <summary>
        /// Additive values, negative for states 0 to 2 and zero at 3; key 5 borrows
        /// PRACTICE_PRACTICECOST, so it equals 0.2 only while that constant does.
        /// </summary>
        public static Dictionary<int, float> MindState2Refining = new Dictionary<int, float>
      {
        {
	        0,
	        -2f
        },
        {
	        1,
	        -2f
        },
        {
	        2,
	        -0.4f
        },
        {
	        3,
	        0f
        },
        {
	        4,
	        0.1f
        },
        {
	        5,
	        PRACTICE_PRACTICECOST
        },
        {
	        6,
	        0.3f
        },
        {
	        7,
	        0.3f
        }
      };

        /// <summary>
        /// Rates from 0.1 up to 3; key 4 reuses the 1.5 of PRACTICE_MASTER_SAMEGONGSPEED.
        /// </summary>
        public static Dictionary<int, float> MindState2RefiningRate = new Dictionary<int, float>
      {
        {
	        0,
	        0.1f
        },
        {
	        1,
	        0.1f
        },
        {
	        2,
	        0.3f
        },
        {
	        3,
	        1f
        },
        {
	        4,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        5,
	        2f
        },
        {
	        6,
	        3f
        },
        {
	        7,
	        3f
        }
      };

        /// <summary>
        /// States 0 to 2 give zero, state 3 gives 1, and the rate climbs to 5 at states 6 and 7.
        /// </summary>
        public static Dictionary<int, float> MindState2UnderstandRate = new Dictionary<int, float>
      {
        {
	        0,
	        0f
        },
        {
	        1,
	        0f
        },
        {
	        2,
	        0f
        },
        {
	        3,
	        1f
        },
        {
	        4,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        5,
	        3f
        },
        {
	        6,
	        5f
        },
        {
	        7,
	        5f
        }
      };

        /// <summary>
        /// Mood names for each state; 0 and 1 share FrameOfMind1 and 7 reuses FrameOfMind6, so
        /// eight states use six distinct names.
        /// </summary>
        public static Dictionary<int, string> MindState2MoodName = new Dictionary<int, string>
      {
        {
	        0,
	        "FrameOfMind1"
        },
        {
	        1,
	        "FrameOfMind1"
        },
        {
	        2,
	        "FrameOfMind2"
        },
        {
	        3,
	        "FrameOfMind3"
        },
        {
	        4,
	        "FrameOfMind4"
        },
        {
	        5,
	        "FrameOfMind5"
        },
        {
	        6,
	        "FrameOfMind6"
        },
        {
	        7,
	        "FrameOfMind6"
        }
      };


        /// <summary>
        /// Same values as MindState2RefiningRate except keys 2 and 4, which are 0.4 and 1.2 here
        /// against 0.3 and 1.5 there.
        /// </summary>
        public static Dictionary<int, float> MindState2BrokenNeck = new Dictionary<int, float>
        {
            {
	            0,
	            0.1f
            },
            {
	            1,
	            0.1f
            },
            {
	            2,
	            0.4f
            },
            {
	            3,
	            1f
            },
            {
	            4,
	            PRACTICE_MASTER_SPEED
            },
            {
	            5,
	            2f
            },
            {
	            6,
	            3f
            },
            {
	            7,
	            3f
            }
        };

        /// <summary>
        /// Key 2 takes 0.6 from NPC_LAYBEAD_HEALTH, so editing that health threshold changes this
        /// entry as well.
        /// </summary>
        public static Dictionary<int, float> MindState2GoldDan = new Dictionary<int, float>
      {
        {
	        0,
	        0.3f
        },
        {
	        1,
	        0.3f
        },
        {
	        2,
	        NPC_LAYBEAD_HEALTH
        },
        {
	        3,
	        1f
        },
        {
	        4,
	        PRACTICE_MASTER_SPEED
        },
        {
	        5,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        6,
	        2f
        },
        {
	        7,
	        2f
        }
      };

        /// <summary>
        /// Runs the opposite way from the other mind state tables: 2 at states 0 and 1, 1 at state
        /// 3, and 0 at states 6 and 7. Keys 2 and 4 borrow 1.2 and 0.6 from PRACTICE_MASTER_SPEED
        /// and NPC_LAYBEAD_HEALTH.
        /// </summary>
        public static Dictionary<int, float> MindState2Demon = new Dictionary<int, float>
      {
        {
	        0,
	        2f
        },
        {
	        1,
	        2f
        },
        {
	        2,
	        PRACTICE_MASTER_SPEED
        },
        {
	        3,
	        1f
        },
        {
	        4,
	        NPC_LAYBEAD_HEALTH
        },
        {
	        5,
	        0.1f
        },
        {
	        6,
	        0f
        },
        {
	        7,
	        0f
        }
      };

        /// <summary>
        /// Keys 1 to 9 match the level numbers GoldDanLevel produces; the first value is 1.5 for
        /// levels 1 to 3, 1 for levels 4 to 6, then falls to 0.2 by level 9.
        /// </summary>
        public static Dictionary<int, float[]> GlodDanEffectBroken = new Dictionary<int, float[]>
      {
        {
	        1,
	        new float[]{ PRACTICE_MASTER_SAMEGONGSPEED, 1f}
        },
        {
	        2,
	        new float[]{ PRACTICE_MASTER_SAMEGONGSPEED, 1f}
        },
        {
	        3,
	        new float[]{ PRACTICE_MASTER_SAMEGONGSPEED, 0.1f}
        },
        {
	        4,
	        new float[]{ 1f, 0.3f }
        },
        {
	        5,
	        new float[]{ 1f, 0.25f }
        },
        {
	        6,
	        new float[]{ 1f, 0.2f }
        },
        {
	        7,
	        new float[]{ 0.3f, 0.1f }
        },
        {
	        8,
	        new float[]{ 0.25f, 0.06f }
        },
        {
	        9,
	        new float[] {0.2f, 0.03f }
        }
      };

        /// <summary>
        /// Thresholds high to low; read as bands, 50 meets 30 and picks PracticeLing2, 80 and above
        /// picks PracticeLing1, and anything under 0 matches no key and falls back to the last
        /// value visited, PracticeLing4.
        /// </summary>
        public static Dictionary<float, string> PracticeLing2MoonNameMap = new Dictionary<float, string>
      {
        {
	        80f,
	        "PracticeLing1"
        },
        {
	        30f,
	        "PracticeLing2"
        },
        {
	        10f,
	        "PracticeLing3"
        },
        {
	        0f,
	        "PracticeLing4"
        }
      };

        /// <summary>
        /// Band table from 1.9 down to -2; 1.0 meets 0.6 and picks PracticeElement2, and -1 meets
        /// -2 and picks PracticeElement4.
        /// </summary>
        public static Dictionary<float, string> PracticeElement2MoonNameMap = new Dictionary<float, string>
      {
        {
	        1.9f,
	        "PracticeElement1"
        },
        {
	        0.6f,
	        "PracticeElement2"
        },
        {
	        0f,
	        "PracticeElement3"
        },
        {
	        -2f,
	        "PracticeElement4"
        }
      };

        /// <summary>
        /// Score bands: 2000 and above is Dong, 500 to below 2000 is Pai, and 0 to below 500 is
        /// Zhai.
        /// </summary>
        public static Dictionary<float, g_emSchoolLevel> SchoolScore2Level = new Dictionary<float, g_emSchoolLevel>
      {
        {
	        2000f,
	        g_emSchoolLevel.Dong
        },
        {
	        500f,
	        g_emSchoolLevel.Pai
        },
        {
	        0f,
	        g_emSchoolLevel.Zhai
        }
      };

        /// <summary>
        /// Quality bands at 0.9, 0.6, 0.3, 0 and a -9999 floor; the first two keys come from
        /// GOD_PRACTIVE_COUNTDONW and NPC_LAYBEAD_HEALTH, so those constants also move these edges.
        /// Quality2Color uses the same five keys.
        /// </summary>
        public static Dictionary<float, string> Quality2Txt = new Dictionary<float, string>
      {
        {
	        GOD_PRACTIVE_COUNTDONW,
	        TFMgr.Get("精品")
        },
        {
	        NPC_LAYBEAD_HEALTH,
	        TFMgr.Get("优秀")
        },
        {
	        0.3f,
	        TFMgr.Get("一般")
        },
        {
	        0f,
	        TFMgr.Get("糟糕")
        },
        {
	        -9999f,
	        TFMgr.Get("无品质")
        }
      };

        /// <summary>
        /// Beauty bands at 12, 6, 2 and a -9999 floor, with the same keys as Beauty2Color.
        /// </summary>
        public static Dictionary<float, string> Beauty2Txt = new Dictionary<float, string>
      {
        {
	        12f,
	        TFMgr.Get("华丽")
        },
        {
	        6f,
	        TFMgr.Get("精美")
        },
        {
	        2f,
	       TFMgr.Get("普通")
        },
        {
	        -9999f,
	        TFMgr.Get("丑陋")
        }
      };

        /// <summary>
        /// Colors for the same keys as Beauty2Txt, so both tables must gain or lose a band together
        /// to keep a beauty value's name and color matched.
        /// </summary>
        public static Dictionary<float, string> Beauty2Color = new Dictionary<float, string>
      {
        {
	        12f,
	        "#FF9100"
        },
        {
	        6f,
	        "#C80001"
        },
        {
	        2f,
	        "#1E90FF"
        },
        {
	        -9999f,
	        "#00FF00"
        }
      };

        /// <summary>
        /// Colors keyed exactly like Quality2Txt, including the two constant-driven keys, so a
        /// quality value lands in matching bands in both tables.
        /// </summary>
        public static Dictionary<float, string> Quality2Color = new Dictionary<float, string>
      {
        {
	        GOD_PRACTIVE_COUNTDONW,
	        "#FF9100"
        },
        {
	        NPC_LAYBEAD_HEALTH,
	        "#C80001"
        },
        {
	        0.3f,
	        "#1E90FF"
        },
        {
	        0f,
	        "#00FF00"
        },
        {
	        -9999f,
	        "#FFFFFF"
        }
      };

        /// <summary>
        /// Rate names every 3 from 0 to 12, the same step GetRateColor divides by; values below 0
        /// match no key.
        /// </summary>
        public static Dictionary<float, string> Rate2Txt = new Dictionary<float, string>
      {
        {
	        12f,
	       TFMgr.Get("圣物")
        },
        {
	        9f,
	        TFMgr.Get("神物")
        },
        {
	        6f,
	       TFMgr.Get("灵物")
        },
        {
	        3f,
            TFMgr.Get("宝物")
        },
        {
	        0f,
	        TFMgr.Get("凡物")
        }
      };

        /// <summary>
        /// Fertility bands at 1.4 and 0.8; anything from 0 up to below 0.8 reads as barren.
        /// </summary>
        public static Dictionary<float, string> FertilityDesc = new Dictionary<float, string>
      {
        {
	        1.4f,
	        TFMgr.Get("土壤肥沃")
        },
        {
	        0.8f,
	        TFMgr.Get("土壤良质")
        },
        {
	        0f,
	       TFMgr.Get("土壤贫瘠")
        }
      };

        /// <summary>
        /// Seven beauty bands ending at a -9999 floor; a value of 0 falls in the -0.5 band.
        /// </summary>
        public static Dictionary<float, string> BeautyDesc = new Dictionary<float, string>
      {
        {
	        8f,
	        TFMgr.Get("宛如仙境")
        },
        {
	        3f,
	        TFMgr.Get("景色绝美")
        },
        {
	        1.5f,
	        TFMgr.Get("景观优美")
        },
        {
	        0.5f,
	        TFMgr.Get("景观不错")
        },
        {
	        -0.5f,
	        TFMgr.Get("环境平常")
        },
        {
	        -2f,
	        TFMgr.Get("环境脏乱") 
        },
        {
	        -9999f,
	        TFMgr.Get("环境恶劣")
        }
      };

        /// <summary>
        /// Temperature bands at 50, 30, 0, then the -40 key from SNOW_AUTO_TEMPLATE and a -9999
        /// floor, so -10 reads as cold and -50 reaches the extreme cold band.
        /// </summary>
        public static Dictionary<float, string> TemperatureDesc = new Dictionary<float, string>
      {
        {
	        50f,
	        TFMgr.Get("极热")
        },
        {
	        30f,
	        TFMgr.Get("炎热")
        },
        {
	        0f,
	        TFMgr.Get("温度适宜")
        },
        {
	        SNOW_AUTO_TEMPLATE,
	        TFMgr.Get("寒冷")
        },
        {
	        -9999f,
	        TFMgr.Get("极寒") 
        }
      };

        /// <summary>
        /// Light bands; the second edge is 101 rather than 100, so exactly 100 still reads as
        /// suitable light.
        /// </summary>
        public static Dictionary<float, string> LightDesc = new Dictionary<float, string>
      {
        {
	        140f,
	        TFMgr.Get("刺眼")
        },
        {
	        101f,
	        TFMgr.Get("晃眼")
        },
        {
	        50f,
	        TFMgr.Get("光线适宜")
        },
        {
	        20f,
	        TFMgr.Get("昏暗")
        },
        {
	        -9999f,
	        TFMgr.Get("漆黑") 
        }
      };

        /// <summary>
        /// Five power bands from 15 down to a -9999 floor; 7 meets 5.
        /// </summary>
        public static Dictionary<float, string> TangMasterPowerDesc = new Dictionary<float, string>
      {
        {
	        15f,
	       TFMgr.Get("卓越")
        },
        {
	        10f,
	        TFMgr.Get("擅长")
        },
        {
	        5f,
	        TFMgr.Get("中庸")
        },
        {
	        0f,
	        TFMgr.Get("勉强")
        },
        {
	        -9999f,
	        TFMgr.Get("不擅")
        }
      };

        /// <summary>
        /// No floor key here: read through GetValueByMap, a value under 0 matches nothing and gets
        /// the last value visited, the 0 band's text, so negatives read the same as 0 to below 10.
        /// </summary>
        public static Dictionary<float, string> TangMasterPressureDesc = new Dictionary<float, string>
      {
        {
	        30f,
	       TFMgr.Get("巨大") 
        },
        {
	        20f,
	        TFMgr.Get("大")
        },
        {
	        10f,
	        TFMgr.Get("中")
        },
        {
	        0f,
	        TFMgr.Get("小")
        }
      };


        /// <summary>
        /// Keys 0 to 5; only key 1 (1.2 from PRACTICE_MASTER_SPEED) and key 2 (2) differ from 1.
        /// </summary>
        public static Dictionary<int, float> PracticeBehaviour2UnderstandRate = new Dictionary<int, float>
      {
        {
	        0,
	        1f
        },
        {
	        1,
	        PRACTICE_MASTER_SPEED
        },
        {
	        2,
	        2f
        },
        {
	        3,
	        1f
        },
        {
	        4,
	        1f
        },
        {
	        5,
	        1f
        }
      };

        /// <summary>
        /// Keys 0 to 3 only. Each value is three rows of eight weights, and in every column the
        /// three rows sum to 1, so a column splits one whole over three outcomes; keep that sum
        /// when editing a cell.
        /// </summary>
        public static Dictionary<int, float[,]> MindState2Job = new Dictionary<int, float[,]>
      {
        {
	        0,
	        new float[,]
	        {
		        {
			        0f,
			        0f,
			        0f,
			        0.5f,
			        0.7f,
			        1f,
			        1f,
			        1f
		        },
		        {
			        0f,
			        0f,
			        0f,
			        0.5f,
			        0.3f,
			        0f,
			        0f,
			        0f
		        },
		        {
			        1f,
			        1f,
			        1f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f
		        }
	        }
        },
        {
	        1,
	        new float[,]
	        {
		        {
			        0f,
			        0f,
			        1f,
			        1f,
			        1f,
			        1f,
			        1f,
			        1f
		        },
		        {
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f
		        },
		        {
			        1f,
			        1f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f
		        }
	        }
        },
        {
	        2,
	        new float[,]
	        {
		        {
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f
		        },
		        {
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f
		        },
		        {
			        1f,
			        1f,
			        1f,
			        1f,
			        1f,
			        1f,
			        1f,
			        1f
		        }
	        }
        },
        {
	        3,
	        new float[,]
	        {
		        {
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f
		        },
		        {
			        0f,
			        0f,
			        1f,
			        1f,
			        1f,
			        1f,
			        1f,
			        1f
		        },
		        {
			        1f,
			        1f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f,
			        0f
		        }
	        }
        }
      };

        /// <summary>
        /// Element power bands from 2 down to -2; 2 and 1.85 give the same 1.5, 0.5 meets 0 and
        /// gives 1, and a value under -2 falls back to the last entry, 0.1, under GetValueByMap.
        /// </summary>
        public static Dictionary<float, float> ElementPower2PracticeEfficiency = new Dictionary<float, float>
      {
        {
	        2f,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        1.85f,
	        PRACTICE_MASTER_SAMEGONGSPEED
        },
        {
	        1f,
	        PRACTICE_MASTER_SPEED
        },
        {
	        0f,
	        1f
        },
        {
	        -1f,
	        0.8f
        },
        {
	        -1.9f,
	        0.5f
        },
        {
	        -2f,
	        0.1f
        }
      };

        /// <summary>
        /// Same keys as ElementPower2PracticeEfficiency, so one power value lands in matching bands
        /// in both; the rate turns negative from -1 downward.
        /// </summary>
        public static Dictionary<float, float> ElementPower2BrokenRate = new Dictionary<float, float>
      {
        {
	        2f,
	        0.1f
        },
        {
	        1.85f,
	        0.1f
        },
        {
	        1f,
	        0.05f
        },
        {
	        0f,
	        0.02f
        },
        {
	        -1f,
	        -0.02f
        },
        {
	        -1.9f,
	        -0.05f
        },
        {
	        -2f,
	        -0.1f
        }
      };

        /// <summary>
        /// Higher values map to lower numbers: 30000 passes 97500, 63050 and 37050 but meets 29250,
        /// giving 4, while anything from 0 to below 4550 gives 9.
        /// </summary>
        public static Dictionary<float, float> GoldDanLevel = new Dictionary<float, float>
      {
        {
	        97500f,
	        1f
        },
        {
	        63050f,
	        2f
        },
        {
	        37050f,
	        3f
        },
        {
	        29250f,
	        4f
        },
        {
	        22100f,
	        5f
        },
        {
	        15600f,
	        6f
        },
        {
	        9750f,
	        7f
        },
        {
	        4550f,
	        8f
        },
        {
	        0f,
	        9f
        }
      };

        /// <summary>
        /// The same nine thresholds as GoldDanLevel's keys and in the same order, so the threshold
        /// for level n sits at index n - 1; edit both together.
        /// </summary>
        public static List<float> GoldDanValue = new List<float>
      {
        97500f,
        63050f,
        37050f,
        29250f,
        22100f,
        15600f,
        9750f,
        4550f,
        0f
      };

        /// <summary>
        /// Nine bands from 0 to 4000000; 50000 meets 40000 and gives 3, and 1000 meets 0 and gives
        /// 0.
        /// </summary>
        public static Dictionary<float, float> Ling2FabaoRate = new Dictionary<float, float>
      {
        {
	        4000000f,
	        8f
        },
        {
	        3000000f,
	        7f
        },
        {
	        2000000f,
	        6f
        },
        {
	        1000000f,
	        5f
        },
        {
	        90000f,
	        4f
        },
        {
	        40000f,
	        3f
        },
        {
	        15000f,
	        2f
        },
        {
	        1500f,
	        1f
        },
        {
	        0f,
	        0f
        }
      };

        /// <summary>
        /// Only values from 0.2 up to below 0.7 give 3; every other match gives -4, and values
        /// under 0 fall back to the last value, which is also -4.
        /// </summary>
        public static Dictionary<float, float> LayoutValueLevel = new Dictionary<float, float>
      {
        {
	        1f,
	        -4f
        },
        {
	        0.7f,
	        -4f
        },
        {
	        0.2f,
	        3f
        },
        {
	        0f,
	        -4f
        }
      };

        /// <summary>
        /// Key 0.6 comes from NPC_LAYBEAD_HEALTH; values of 0.6 and above read crowded, 0.3 to
        /// below 0.6 read proper, and 0 to below 0.3 read empty.
        /// </summary>
        public static Dictionary<float, string> LayoutValueDesc = new Dictionary<float, string>
      {
        {
	        1f,
	        TFMgr.Get("拥挤")
        },
        {
	        NPC_LAYBEAD_HEALTH,
	        TFMgr.Get("拥挤")
        },
        {
	        0.3f,
	        TFMgr.Get("恰当") 
        },
        {
	        0f,
	        TFMgr.Get("空旷")
        }
      };

        /// <summary>
        /// The two top keys share one text; a value under 1 matches nothing and falls back to the
        /// last entry's text.
        /// </summary>
        public static Dictionary<float, string> ImpressionValueDesc = new Dictionary<float, string>
      {
        {
	        9999f,
	        TFMgr.Get("豪华") 
        },
        {
	        8f,
	        TFMgr.Get("豪华")
        },
        {
	        4.5f,
	        TFMgr.Get("精致")
        },
        {
	        2f,
	        TFMgr.Get("普通")
        },
        {
	        1f,
	        TFMgr.Get("简陋")
        }
      };

        /// <summary>
        /// Six bands from 9999 down to -9999; 3 and 1 share one text, and values from 0 up to below
        /// 1 get the 0 entry.
        /// </summary>
        public static Dictionary<float, string> BeautyValueDesc = new Dictionary<float, string>
      {
        {
	        9999f,
	        TFMgr.Get("美轮美奂")
        },
        {
	        8f,
	        TFMgr.Get("美轮美奂")
        },
        {
	        3f,
	        TFMgr.Get("普通")
        },
        {
	        1f,
	        TFMgr.Get("普通")
        },
        {
	        0f,
	        TFMgr.Get("丑陋")
        },
        {
	        -9999f,
	        TFMgr.Get("满目凋敝") 
        }
      };

        /// <summary>
        /// Twenty-one bands mapping school score to a level from 0 to 20; a score of 4500 meets
        /// 4000 and gives 8, and 250000 or more gives 20.
        /// </summary>
        public static Dictionary<float, float> SchoolScore2EnemeyLevel = new Dictionary<float, float>
      {
        {
	        250000f,
	        20f
        },
        {
	        200000f,
	        19f
        },
        {
	        160000f,
	        18f
        },
        {
	        120000f,
	        17f
        },
        {
	        80000f,
	        16f
        },
        {
	        40000f,
	        15f
        },
        {
	        25000f,
	        14f
        },
        {
	        20000f,
	        13f
        },
        {
	        15000f,
	        12f
        },
        {
	        10000f,
	        11f
        },
        {
	        6000f,
	        10f
        },
        {
	        5000f,
	        9f
        },
        {
	        4000f,
	        8f
        },
        {
	        3000f,
	        7f
        },
        {
	        2000f,
	        6f
        },
        {
	        1000f,
	        5f
        },
        {
	        800f,
	        4f
        },
        {
	        600f,
	        3f
        },
        {
	        400f,
	        2f
        },
        {
	        200f,
	        1f
        },
        {
	        0f,
	        0f
        }
      };

        /// <summary>
        /// One text per level 0 to 20, the full range SchoolScore2EnemeyLevel can produce; levels
        /// 15 to 20 share one text.
        /// </summary>
        public static Dictionary<int, string> SchoolScoreLevelTxts = new Dictionary<int, string>
      {
        {
	        0,
	       TFMgr.Get("不为人知")
        },
        {
	        1,
	        TFMgr.Get("籍籍无名")
        },
        {
	        2,
            TFMgr.Get("素门凡流")
        },
        {
	        3,
	        TFMgr.Get("略有耳闻") 
        },
        {
	        4,
	        TFMgr.Get("小有名气")
        },
        {
	        5,
	        TFMgr.Get("初见江湖")
        },
        {
	        6,
	        TFMgr.Get("名声渐传") 
        },
        {
	        7,
	        TFMgr.Get("广为人知")
        },
        {
	        8,
	        TFMgr.Get("大名鼎鼎") 
        },
        {
	        9,
	        TFMgr.Get("闻名遐迩")
        },
        {
	        10,
	        TFMgr.Get("名扬天下")
        },
        {
	        11,
	        TFMgr.Get("声震寰宇") 
        },
        {
	        12,
	        TFMgr.Get("百年流传")
        },
        {
	        13,
	        TFMgr.Get("名震千古")
        },
        {
	        14,
	        TFMgr.Get("旷古绝今")
        },
        {
	        15,
	        TFMgr.Get("万载留名")
        },
        {
	        16,
	        TFMgr.Get("万载留名")
        },
        {
	        17,
	        TFMgr.Get("万载留名")
        },
        {
	        18,
	        TFMgr.Get("万载留名")
        },
        {
	        19,
	        TFMgr.Get("万载留名")
        },
        {
	        20,
            TFMgr.Get("万载留名")
        }
      };

        /// <summary>
        /// 放置风水对成功率的影响
        /// </summary>
        public static Dictionary<int, float> BuildingFengshui2Success = new Dictionary<int, float>
      {
        {
	        0,
	        0f
        },
        {
	        1,
	        0.5f
        },
        {
	        2,
	        0.3f
        },
        {
	        3,
	        0.1f
        },
        {
	        4,
	        -0.1f
        },
        {
	        5,
	        -0.3f
        },
        {
	        6,
	        -0.5f
        }
      };

        /// <summary>
        /// Keys 0 to 6 with values symmetric around zero: 1 and 6 are +0.15 and -0.15, 2 and 5 are
        /// +0.08 and -0.08, 3 and 4 are +0.02 and -0.02, and 0 is neutral.
        /// </summary>
        public static Dictionary<int, float> BuildingFengshui2Q = new Dictionary<int, float>
      {
        {
	        0,
	        0f
        },
        {
	        1,
	        0.15f
        },
        {
	        2,
	        0.08f
        },
        {
	        3,
	        0.02f
        },
        {
	        4,
	        -0.02f
        },
        {
	        5,
	        -0.08f
        },
        {
	        6,
	        -0.15f
        }
      };

        /// <summary>
        /// Same symmetric layout as BuildingFengshui2Q with a spread of 0.25, 0.15 and 0.05.
        /// </summary>
        public static Dictionary<int, float> BuildingFengshui2Efficiency = new Dictionary<int, float>
      {
        {
	        0,
	        0f
        },
        {
	        1,
	        0.25f
        },
        {
	        2,
	        0.15f
        },
        {
	        3,
	        0.05f
        },
        {
	        4,
	        -0.05f
        },
        {
	        5,
	        -0.15f
        },
        {
	        6,
	        -0.25f
        }
      };

        /// <summary>
        /// Only the six real ranks have a name here; None has no entry, so an indexer lookup with
        /// None throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<g_emFengshuiRank, string> RoomFengshui2Npc = new Dictionary<g_emFengshuiRank, string>
      {
        {
	        g_emFengshuiRank.Best,
	        "FengShui1"
        },
        {
	        g_emFengshuiRank.VeryGood,
	        "FengShui2"
        },
        {
	        g_emFengshuiRank.Good,
	        "FengShui3"
        },  
        {
	        g_emFengshuiRank.Bad,
	        "FengShui4"
        },
        {
	        g_emFengshuiRank.VeryBad,
	        "FengShui5"
        },
        {
	        g_emFengshuiRank.Worst,
	        "FengShui6"
        }
      };

        /// <summary>
        /// Keys 1 to 6 with no 0 entry; the three lower keys add and the three upper keys subtract,
        /// with the negative side larger, down to -12 against a top of +8.
        /// </summary>
        public static Dictionary<int, float> Building2RoomFengshui = new Dictionary<int, float>
      {
        {
	        1,
	        8f
        },
        {
	        2,
	        6f
        },
        {
	        3,
	        4f
        },
        {
	        4,
	        -6f
        },
        {
	        5,
	        -8f
        },
        {
	        6,
	        -12f
        }
      };

        /// <summary>
        /// 秘籍修炼后获得的品阶处理
        /// </summary>
        public static Dictionary<float, int> EsotericaRandomLevel = new Dictionary<float, int>
      {
        {
	        16f,
	        3
        },
        {
	        15f,
	        2
        },
        {
	        12f,
	        1
        },
        {
	        7f,
	        0
        },
        {
	        0f,
	        0
        }
      };

        /// <summary>
        /// 辈分 - 徒弟还是大徒弟，还是徒孙
        /// </summary>
        public static Dictionary<int, string[]> ApprenticeRelations = new Dictionary<int, string[]>
      {
        {
	        -2,
	        new string[]
	        {
            string.Empty, string.Empty, string.Empty, "PracticeMasterMaster", "PracticeOtherMasterMaster"
            }
        },
        {
	        -1,
	        new string[]
	        {
            string.Empty, string.Empty, "PracticeMaster", "PracticeOtherMaster", "PracticeOtherMaster"
            }
        },
        {
	        0,
	        new string[]
	        {
            string.Empty, string.Empty, "PracticeBrother", "PracticeOtherBrother", string.Empty
            }
        },
        {
	        1,
	        new string[]
	        {
            string.Empty, string.Empty, "PracticeChild", "PracticeOtherChild", string.Empty
            }
        },
        {
	        2,
	        new string[]
	        {
            string.Empty, string.Empty, string.Empty, "PracticeChildChild", "PracticeOtherChildChild"
            }
        }
      };

        /// <summary>
        /// Three effects per rank for the six real ranks; None has no row, and the second column
        /// follows 2, 1.5, 1, 0.8, 0.5, 0.2.
        /// </summary>
        public static Dictionary<g_emFengshuiRank, float[]> RoomFengShuiEffect = new Dictionary<g_emFengshuiRank, float[]>
      {
        {
	        g_emFengshuiRank.Best,
	        new float[3]
	        {
		        0.5f,
		        2f,
		        2f
	        }
        },
        {
	        g_emFengshuiRank.VeryGood,
	        new float[3]
	        {
		        0.2f,
		        1.5f,
		        1f
	        }
        },
        {
	        g_emFengshuiRank.Good,
	        new float[3]
	        {
		        0.1f,
		        1f,
		        0f
	        }
        },
        {
	        g_emFengshuiRank.Bad,
	        new float[3]
	        {
		        -0.1f,
		        0.8f,
		        0f
	        }
        },
        {
	        g_emFengshuiRank.VeryBad,
	        new float[3]
	        {
		        -0.2f,
		        0.5f,
		        -1f
	        }
        },
        {
	        g_emFengshuiRank.Worst,
	        new float[3]
	        {
		        -0.5f,
		        0.2f,
		        -2f
	        }
        }
      };


        /// <summary>
        /// Ranks 1 to 6 map to the symmetric scores 5, 3, 1, -1, -3 and -5.
        /// </summary>
        public static Dictionary<int, int> SchoolFengshuiConvert = new Dictionary<int, int>
      {
        {
	        1,
	        5
        },
        {
	        2,
	        3
        },
        {
	        3,
	        1
        },
        {
	        4,
	        -1
        },
        {
	        5,
	        -3
        },
        {
	        6,
	        -5
        }
      };

        /// <summary>
        /// Six effects per rank 1 to 6; the third value is 0 in every row, and the second follows
        /// the same 2, 1.5, 1, 0.8, 0.5, 0.2 sequence as RoomFengShuiEffect.
        /// </summary>
        public static Dictionary<int, float[]> SchoolFengShuiEffect = new Dictionary<int, float[]>
      {
        {
	        1,
	        new float[]
	        {
		        0.1f,
		        2f,
		        0f,
		        0.2f,
		        -0.1f,
		        0.2f
	        }
        },
        {
	        2,
	        new float[]
	        {
		        0.05f,
		        1.5f,
		        0f,
		        0.15f,
		        -0.05f,
		        0.15f
	        }
        },
        {
	        3,
	        new float[]
	        {
		        0.02f,
		        1f,
		        0f,
		        0.05f,
		        0f,
		        0.05f
	        }
        },
        {
	        4,
	        new float[]
	        {
		        -0.02f,
		        0.8f, 
		        0f,
		        0f,
		        0.05f,
		        0f
	        }
        },
        {
	        5,
	        new float[]
	        {
		        -0.05f,
		        0.5f,
		        0f,
		        -0.2f,
		        0.15f,
		        -0.05f
	        }
        },
        {
	        6,
	        new float[]
	        {
		        -0.1f,
		        0.2f,
		        0f,
		        -0.5f,
		        0.2f,
		        -0.1f
	        }
        }
      };

        /// <summary>
        /// Used by GetBuildingFengshui; 0.5 meets 0 and gives Good, -1.2 passes -1 and meets -1.6,
        /// giving VeryBad, and anything from -99999 upward reaches at least Worst.
        /// </summary>
        public static Dictionary<float, g_emFengshuiRank> BuildingFengShuiRankMap = new Dictionary<float, g_emFengshuiRank>
      {
        {
	        1.6f,
	        g_emFengshuiRank.Best
        },
        {
	        1f,
	        g_emFengshuiRank.VeryGood
        },
        {
	        0f,
	        g_emFengshuiRank.Good
        },
        {
	        -1f,
	        g_emFengshuiRank.Bad
        },
        {
	        -1.6f,
	        g_emFengshuiRank.VeryBad
        },
        {
	        -99999f,
	        g_emFengshuiRank.Worst
        }
      };

        /// <summary>
        /// Used by GetRoomFengshui; unlike the other two rank maps it has a None band under -999,
        /// so -500 gives Worst but -5000 gives None.
        /// </summary>
        public static Dictionary<float, g_emFengshuiRank> RoomFengShuiRankMap = new Dictionary<float, g_emFengshuiRank>
      {
        {
	        13f,
	        g_emFengshuiRank.Best
        },
        {
	        8f,
	        g_emFengshuiRank.VeryGood
        },
        {
	        3f,
	        g_emFengshuiRank.Good
        },
        {
	        -2f,
	        g_emFengshuiRank.Bad
        },
        {
	        -6f,
	        g_emFengshuiRank.VeryBad
        },
        {
	        -999f,
	        g_emFengshuiRank.Worst
        },
        {
	        -99999f,
	        g_emFengshuiRank.None
        }
      };

        /// <summary>
        /// Used by GetSchoollFengshui; bands at 4.5, 2, 0, -2 and -4.5, so a score of 3 gives
        /// VeryGood and -3 gives Bad.
        /// </summary>
        public static Dictionary<float, g_emFengshuiRank> SchoolShuiRankMap = new Dictionary<float, g_emFengshuiRank>
      {
        {
	        4.5f,
	        g_emFengshuiRank.Best
        },
        {
	        2f,
	        g_emFengshuiRank.VeryGood
        },
        {
	        0f,
	        g_emFengshuiRank.Good
        },
        {
	        -2f,
	        g_emFengshuiRank.Bad
        },
        {
	        -4.5f,
	        g_emFengshuiRank.VeryBad
        },
        {
	        -99999f,
	        g_emFengshuiRank.Worst
        }
      };

        /// <summary>
        /// Five rows of nine factors drawn only from 0.7, 0.9, 1.1 and 1.3, where 0.9 comes from
        /// GOD_PRACTIVE_COUNTDONW. Each cell pairs with the same cell of mapSeasonBroken: 1.3 sits
        /// with 0.06, 1.1 with 0.02, 0.9 with -0.02 and 0.7 with -0.06.
        /// </summary>
        public static List<float[]> mapSeasonPractice = new List<float[]>
      {
        new float[]
        {
	        GOD_PRACTIVE_COUNTDONW,
	        1.3f,
	        0.7f,
	        1.3f,
	        1.1f,
	        1.3f,
	        GOD_PRACTIVE_COUNTDONW,
	        1.3f,
	        GOD_PRACTIVE_COUNTDONW
        },
        new float[]
        {
	        1.1f,
	        GOD_PRACTIVE_COUNTDONW,
	        GOD_PRACTIVE_COUNTDONW,
	        GOD_PRACTIVE_COUNTDONW,
	        0.7f,
	        GOD_PRACTIVE_COUNTDONW,
	        1.3f,
	        GOD_PRACTIVE_COUNTDONW,
	        1.1f
        },
        new float[]
        {
	        GOD_PRACTIVE_COUNTDONW,
	        0.7f,
	        GOD_PRACTIVE_COUNTDONW,
	        0.7f,
	        1.3f,
	        0.7f,
	        1.1f,
	        0.7f,
	        GOD_PRACTIVE_COUNTDONW
        },
        new float[]
        {
	        1.3f,
	        GOD_PRACTIVE_COUNTDONW,
	        1.1f,
	        GOD_PRACTIVE_COUNTDONW,
	        GOD_PRACTIVE_COUNTDONW,
	        GOD_PRACTIVE_COUNTDONW,
	        0.7f,
	        GOD_PRACTIVE_COUNTDONW,
	        1.3f
        },
        new float[]
        {
	        0.7f,
	        1.1f,
	        1.3f,
	        1.1f,
	        GOD_PRACTIVE_COUNTDONW,
	        1.1f,
	        GOD_PRACTIVE_COUNTDONW,
	        1.1f,
	        0.7f
        }
      };

        /// <summary>
        /// Same five-by-nine shape as mapSeasonPractice; editing a cell here without the matching
        /// cell there breaks the value pairing the two tables keep throughout.
        /// </summary>
        public static List<float[]> mapSeasonBroken = new List<float[]>
      {
        new float[]
        {
	        -0.02f,
	        0.06f,
	        -0.06f,
	        0.06f,
	        0.02f,
	        0.06f,
	        -0.02f,
	        0.06f,
	        -0.02f
        },
        new float[]
        {
	        0.02f,
	        -0.02f,
	        -0.02f,
	        -0.02f,
	        -0.06f,
	        -0.02f,
	        0.06f,
	        -0.02f,
	        0.02f
        },
        new float[]
        {
	        -0.02f,
	        -0.06f,
	        -0.02f,
	        -0.06f,
	        0.06f,
	        -0.06f,
	        0.02f,
	        -0.06f,
	        -0.02f
        },
        new float[]
        {
	        0.06f,
	        -0.02f,
	        0.02f,
	        -0.02f,
	        -0.02f,
	        -0.02f,
	        -0.06f,
	        -0.02f,
	        0.06f
        },
        new float[]
        {
	        -0.06f,
	        0.02f,
	        0.06f,
	        0.02f,
	        -0.02f,
	        0.02f,
	        -0.02f,
	        0.02f,
	        -0.06f
        }
      };

        /// <summary>
        /// Seven ints; slot 1 is written through DefectionDissatisfactionCount and so equals 10
        /// only while that constant does.
        /// </summary>
        public static List<int> FengShuiRefining = new List<int>
      {
        0,
	    DefectionDissatisfactionCount,
        7,
        6,
        4,
        3,
        0
      };

        /// <summary>
        /// Four factors per wealth label; the Rich row's second value is the 0.9 of
        /// GOD_PRACTIVE_COUNTDONW.
        /// </summary>
        public static Dictionary<g_emNpcRichLable, float[]> mapNpcMakeRichData = new Dictionary<g_emNpcRichLable, float[]>
      {
        {
	        g_emNpcRichLable.Poorest,
	        new float[4]
	        {
		        0.05f,
		        0.3f,
		        1f,
		        1f
	        }
        },
        {
	        g_emNpcRichLable.Poor,
	        new float[4]
	        {
		        0.2f,
		        0.3f,
		        1f,
		        1f
	        }
        },
        {
	        g_emNpcRichLable.Normal,
	        new float[4]
	        {
		        0.4f,
		        0.6f,
		        1f,
		        1f
	        }
        },
        {
	        g_emNpcRichLable.Rich,
	        new float[4]
	        {
		        0.6f,
		        GOD_PRACTIVE_COUNTDONW,
		        2f,
		        4f
	        }
        },
        {
	        g_emNpcRichLable.Richest,
	        new float[4]
	        {
		        0.8f,
		        1f,
		        3f,
		        5f
	        }
        }
      };

        /// <summary>
        /// Twenty-one rows of seven ints. Several cells are written through
        /// DefectionDissatisfactionCount (10), MAX_SKILLLEVEL (20), PRACTICE_ZHENFA_MAXCAST (15)
        /// and GAME_FPS (30), so changing any of those constants also rewrites these rows. The last
        /// column climbs from 0 to 8, and columns four to seven stay zero for the first eight rows.
        /// </summary>
        public static List<int[]> mapPowerLevel2Data = new List<int[]>
      {
        new int[7]
        {
	        1,
	        1,
	        0,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        2,
	        3,
	        0,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        2,
	        2,
	        1,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        2,
	        3,
	        2,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        2,
	        4,
	        3,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        4,
	        4,
	        4,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        4,
	        6,
	        5,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        4,
	        8,
	        6,
	        0,
	        0,
	        0,
	        0
        },
        new int[7]
        {
	        6,
	        6,
	        7,
	        1,
	        1,
	        DefectionDissatisfactionCount,
	        1
        },
        new int[7]
        {
	        6,
	        9,
	        8,
	        1,
	        1,
	        DefectionDissatisfactionCount,
	        1
        },
        new int[7]
        {
	        6,
	        12,
	        9,
	        1,
	        1,
	        DefectionDissatisfactionCount,
	        1
        },
        new int[7]
        {
	        8,
	        8,
	        DefectionDissatisfactionCount,
	        1,
	        1,
	        DefectionDissatisfactionCount,
	        2
        },
        new int[7]
        {
	        8,
	        12,
	        11,
	        1,
	        1,
	        DefectionDissatisfactionCount,
	        2
        },
        new int[7]
        {
	        8,
	        16,
	        12,
	        1,
	        1,
	        DefectionDissatisfactionCount,
	        2
        },
        new int[7]
        {
	        DefectionDissatisfactionCount,
	        MAX_SKILLLEVEL,
	        12,
	        1,
	        1,
	        PRACTICE_ZHENFA_MAXCAST,
	        3
        },
        new int[7]
        {
	        PRACTICE_ZHENFA_MAXCAST,
	        GAME_FPS,
	        12,
	        1,
	        1,
	        PRACTICE_ZHENFA_MAXCAST,
	        3
        },
        new int[7]
        {
	        PRACTICE_ZHENFA_MAXCAST,
	        GAME_FPS,
	        12,
	        2,
	        1,
	        MAX_SKILLLEVEL,
	        4
        },
        new int[7]
        {
	        PRACTICE_ZHENFA_MAXCAST,
	        GAME_FPS,
	        12,
	        2,
	        3,
	        25,
	        5
        },
        new int[7]
        {
	        PRACTICE_ZHENFA_MAXCAST,
	        GAME_FPS,
	        12,
	        3,
	        5,
	        GAME_FPS,
	        6
        },
        new int[7]
        {
	        PRACTICE_ZHENFA_MAXCAST,
	        GAME_FPS,
	        12,
	        3,
	        7,
	        35,
	        7
        },
        new int[7]
        {
	        PRACTICE_ZHENFA_MAXCAST,
	        GAME_FPS,
	        12,
	        3,
	        9,
	        40,
	        8
        }
      };

        /// <summary>
        /// Entry type of m_RoomKindData; as a struct it is copied when read out of the dictionary,
        /// so edits to a copy do not reach the stored entry.
        /// </summary>
        public struct RoomKindData
        {
            /// <summary>
            /// Localized room name, resolved once when the table is built.
            /// </summary>
            public string Name;
            /// <summary>
            /// Facing direction; in m_RoomKindData the Desc text of each entry names the same
            /// facing.
            /// </summary>
            public g_emThingDir Dir;
            /// <summary>
            /// Localized facing description matching Dir.
            /// </summary>
            public string Desc;
        }

        /// <summary>
        /// 选择颜色
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        public static Color GetElementColor(g_emElementKind kind)
        {
            // None is answered first because ElementColors has no slot for it; every other kind
            // reads slot (int)kind - 1.
            if (kind == g_emElementKind.None)
                return Color.black;
            // A kind with int value 3 reads slot 2; an int value above 6 throws
            // IndexOutOfRangeException.
            return ElementColors[(int)kind - 1];
        }

        /// <summary>
        /// 根据门派获取最高门派人数限制
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int GetSchoolMaxNpc(g_emSchoolLevel level)
        {
            // Direct index with no bounds check; a level whose int value is outside 0 to 3 throws.
            return SchoolMaxNpc[(int)level];
        }

        /// <summary>
        /// Disciple-side counterpart of GetSchoolMaxNpc, reading SchoolMaxDNpc the same way and
        /// under the same range rule.
        /// </summary>
        public static int GetSchoolMaxDNpc(g_emSchoolLevel level)
        {
            return SchoolMaxDNpc[(int)level];
        }

        /// <summary>
        /// 是否是有品质的东西
        /// </summary>
        /// <param name="lable"></param>
        /// <returns></returns>
        public static bool CheckLableHasQuality(g_emItemLable lable)
        {
            // Converts the label to its int and checks membership in sLableHasQ with a linear scan
            // over eight values.
            return sLableHasQ.Contains((int)lable);
        }


        /// <summary>
        /// 根据修为随机获得灵力等级
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static int RandomGLevelFromGongLevel(g_emGongStageLevel level)
        {
            // Each stage draws from its own range starting at 1, 4, 7 or 10, the same edges
            // GetNpcGongPower and GetGongStageLevel use; God2 is fixed at 12.
            switch(level)
            {
                case g_emGongStageLevel.Qi:return World.RandomRange(1, 4);
                case g_emGongStageLevel.Dan1: return World.RandomRange(4, 7);
                case g_emGongStageLevel.Dan2: return World.RandomRange(7, 10);
                case g_emGongStageLevel.God:return World.RandomRange(10, 13);
                case g_emGongStageLevel.God2: return 12;
            }
            // None and any other stage value give 0.
            return 0;
        }

        /// <summary>
        /// Sight test between two grid cells: both keys become world positions, and a circle of
        /// radius 0.5 is swept from the first toward the second against physics layer 23 only, the
        /// single bit in mask 1 &lt;&lt; 23.
        /// </summary>
        public static bool CanSee(int fkey,int tkey)
        {
            Vector3 from = GridMgr.Inst.Grid2Postion(fkey);
            Vector3 to = GridMgr.Inst.Grid2Postion(tkey);
            Vector3 torDir = (to - from).normalized;
            // The sweep length is the distance minus 1, so it stops one unit short of the target;
            // for cells 5 units apart it covers 4.
            RaycastHit2D rh2d = Physics2D.CircleCast(from, 0.5f, torDir, Vector2.Distance(to, from)-1f, 1 << 23);
            // Visible when the cast hit no collider on that layer.
            return rh2d.collider == null;
        }
        /// <summary>
        /// Both positions are turned into grid keys first, so the test runs between the positions
        /// of those cells rather than the exact points passed in.
        /// </summary>
        public static bool CanSee(Vector3 fpos, Vector3 tpos)
        {
            return CanSee(GridMgr.Inst.Postion2Key(fpos, false), GridMgr.Inst.Postion2Key(tpos, false));
        }
        /// <summary>
        /// 获得植物枯萎描述
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetWitherReason(g_emPlantWitherReason s)
        {
            // Tests each flag bit of the combined value in a fixed order; every matched reason
            // appends one localized line that begins with a newline.
            string txt = string.Empty;
            if ((s & g_emPlantWitherReason.Temperature) > 0)
            {
                txt += TFMgr.Get( "\n温度不适")  ;
            }
            if ((s & g_emPlantWitherReason.Blockage) > 0)
            {
                txt += TFMgr.Get("\n灵气不适");
            }
            if ((s & g_emPlantWitherReason.Soil) > 0)
            {
                txt += TFMgr.Get("\n肥沃不适");
            }
            if ((s & g_emPlantWitherReason.Season) > 0)
            {
                txt += TFMgr.Get("\n季节不适");
            }
           
            // Empty when no flag is set; with Temperature and Season set the text holds two lines,
            // each prefixed by a newline, in that order.
            return txt;
        }

        /// <summary>
        /// 1力量：初出茅廬、築基期、結丹期、元嬰期
        /// </summary>
        /// <param name="glevel"></param>
        /// <returns></returns>
        public static int GetNpcGongPower(int glevel)
        {
            // DefectionDissatisfactionCount supplies the value 10 as the top edge: 10 and above
            // gives 4, 7 to 9 gives 3, 4 to 6 gives 2, and anything lower, including 0 and
            // negatives, gives 1.
            if (glevel >= DefectionDissatisfactionCount)
            {
                return 4;
            }
            if (glevel >= 7)
            {
                return 3;
            }
            if (glevel >= 4)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// 在最后加上文字并有个换行
        /// </summary>
        /// <param name="txt"></param>
        public static void AddTempDescLine(string txt)
        {
            // Concatenating onto null yields just the new text, so the first call after
            // ClearTempDesc starts a fresh buffer; every call ends the buffer with a newline.
            TempDesc += txt + '\n';
        }

        /// <summary>
        /// 清除缓存描述文字
        /// </summary>
        public static void ClearTempDesc()
        {
            // Resets to null rather than an empty string, so a reader that touches TempDesc before
            // any AddTempDescLine sees null.
            TempDesc = null;
        }

        /// <summary>
        /// 获得随机对白
        /// </summary>
        /// <returns></returns>
        public static string RandomTalk()
        {
            // Unity's integer Random.Range excludes the maximum, so the index spans 0 to Length -
            // 1.
            int index = UnityEngine.Random.Range(0, talktxts.Length);
            return talktxts[index];
        }

        public static string GetWorkName(g_emBehaviourWorkKind work, bool disciple = false)
        {
            // Indexer lookup in workBehaviourtxt, so a kind missing there throws
            // KeyNotFoundException.
            return workBehaviourtxt[work];
        }

        /// <summary>
        /// 获得物品标签描述
        /// </summary>
        /// <param name="lable"></param>
        /// <returns></returns>
        public static string GetItemLalbeName(g_emItemLable lable)
        {
            // Indexer lookup in ItemLabletxt; throws KeyNotFoundException for a label without
            // text.
            return ItemLabletxt[lable];
        }

        /// <summary>
        /// The disciple flag picks skilltxtDisciple, otherwise skilltxt; both are indexed by the
        /// enum's int value with slot 0 empty.
        /// </summary>
        public static string GetSkillName(g_emNpcSkillType type, bool disciple = false)
        {
            if (disciple)
                return skilltxtDisciple[(int)type];
            return skilltxt[(int)type];
        }
        /// <summary>
        /// Same switch between the disciple and regular description arrays as GetSkillName, and the
        /// same slot layout.
        /// </summary>
        public static string GetSkillDesc(g_emNpcSkillType type, bool disciple = false)
        {
            if (disciple)
                return skillDescDisciple[(int)type];
            return skillDesc[(int)type];
        }

        /// <summary>
        /// Same switch for icon paths; for disciples, slots 0 and 5 to 8 give an empty path.
        /// </summary>
        public static string GetSkillIcon(g_emNpcSkillType type, bool disciple = false)
        {
            if (disciple)
                return skilliconDisciple[(int)type];
            return skillicon[(int)type];
        }


        /// <summary>
        /// Indexes functiontxt by the enum's int with no check beyond the array's own bounds, so an
        /// int above 11 throws.
        /// </summary>
        public static string GetBasePropertyName(g_emNpcBasePropertyType type)
        {
            return functiontxt[(int)type];
        }

        /// <summary>
        /// 解析一个字符串的数字，不是数字时取角色的属性值
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="npc"></param>
        /// <returns></returns>
        public static float GetValueFromSting(string txt, Npc npc)
        {
            // Parses txt as a float first using the current culture's number format; only when
            // parsing fails is it read as a property name on npc, so "2.5" gives 2.5 without
            // touching npc, while non-numeric text needs a non-null npc.
            float ret = 0f;
            if (!float.TryParse(txt, out ret))
            {
                ret = npc.GetProperty(txt);
            }

            return ret;
        }

        /// <summary>
        /// 获取数值颜色标记
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        public static Color GetRateColor(int rate)
        {
            // Integer division buckets the rate by threes: 7 / 3 is 2, picking the third color.
            // Rates 0 to 14 are in range; 15 or more gives index 5 and throws
            // IndexOutOfRangeException.
            int index = rate / 3;
            return RateColors[index];
        }

        /// <summary>
        /// 快捷绑定物品UBB的颜色
        /// </summary>
        /// <param name="c"></param>
        /// <param name="s"></param>
        public static string BindUBBColor(Color c, string s)
        {
            // Wraps s in a [color=#hex] UBB tag built from the color's HTML string.
            return  string.Format("[color=#{0}]{1}[/color]", GameUlt.Color2HtmlString(c),s);
        }

        /// <summary>
        /// 获取物品名称或标签名称
        /// </summary>
        /// <param name="itemdata"></param>
        /// <returns></returns>
        public static string GetItemCostDataName(ItemCostData itemdata)
        {
            // A non-empty item name takes priority and is resolved to the item definition's
            // display name.
            if (!string.IsNullOrEmpty(itemdata.name))
            {
                return ThingMgr.Instance.GetDef(g_emThingType.Item, itemdata.name).ThingName;
            }
            else if (!string.IsNullOrEmpty(itemdata.tag) && itemdata.tag.StartsWith("_Lable"))
            {
                // Drops the six-character _Lable prefix, so a tag of _LableWood leaves Wood, which
                // Enum.Parse turns into the Wood label; text that is not an enum member makes
                // Enum.Parse throw ArgumentException.
                string lablestr = itemdata.tag.Substring(6);
                g_emItemLable lable = (g_emItemLable)(System.Enum.Parse(typeof(g_emItemLable), lablestr));
                return ItemLabletxt[lable];
            }
            else
            {
                // Any other tag is returned as is, which is null when both name and tag are null.
                return itemdata.tag;
            }
        }

        /// <summary>
        /// 获取技能描述
        /// </summary>
        public static string GetSkillDesc(g_emNpcSkillType type,Npc npc)
        {
            // Missing skill data for the type gives an empty string.
            NpcSkillData.NpcSkillUnit skill = npc.PropertyMgr.SkillData.GetSkill(type);
            if (skill == null) return string.Empty;

            // A banned skill shows only its name with the ban marker and skips the rest of the
            // block.
            if (skill.Ban)
                return string.Format(TFMgr.Get("[{0}](禁止)"), GetSkillName(type, npc.Rank == g_emNpcRank.Disciple));
            // Text for skill.Love values 0, 1 and 2; 0 adds nothing, and a value outside that
            // range throws.
            string[] love = new string[]
            {
                string.Empty, TFMgr.Get("(热爱)"),TFMgr.Get("(着迷)")
            };
  
            // rate.x over rate.y is shown both as a score pair and as a percentage.
            Vector2 rate = npc.PropertyMgr.SkillData.GetSkillEvaluate(type);
            string key = string.Format("SkillAbility_{0}", type);
            string exp = string.Format("{0:N0}/{1:N0}", skill.Exp, skill.MaxExp);
           
            // Types in noexp always hide experience; Dnoexp types hide it only when the npc is a
            // disciple.
            if(noexp.Contains(type))
            {
                exp = TFMgr.Get("无");
            }
            else if(npc.IsDisciple && Dnoexp.Contains(type))
            {
                exp = TFMgr.Get("无");
            }

            // Placeholders are filled by position: {4} always gets an empty string, {5} is the
            // level band from GetSkillLevelDes, and {9} is 100 when x equals y, else x / y * 100,
            // so a rate of (30, 60) shows 50 percent. N0 rounds to whole numbers.
            string txt = string.Format(TFMgr.Get("[{8}]{6}\n能力评分:{0:N0}/{1:N0}({9:N0}%)\n\t等级:{2}({5})\n\t经验:{3}{4}\n{7}\n\n{10}"), rate.x, rate.y, skill.Level,
                exp,
                string.Empty, GetSkillLevelDes(skill.Level),
                love[skill.Love],
                PropertyMgr.Instance.GetPropertyEffectDesc(key, npc, false),
                GetSkillName(type, npc.Rank == g_emNpcRank.Disciple),
                rate.x == rate.y ? 100 : (rate.x / rate.y) * 100f,
                GetSkillDesc(type, npc.IsDisciple)
               
                    );

            return txt;
        }

        /// <summary>
        /// 将秒转换成时间描述
        /// </summary>
        /// <param name="t"></param>
        /// <param name="justday"></param>
        /// <returns></returns>
        public static string Time2String(float t, bool justday = false)
        {
            // Starts with whole seconds; a day part is added once the time reaches half a day, 300
            // seconds at DAY_SECOND 600.
            string txt = string.Format(TFMgr.Get("{0:F0}秒"), t);
            float day = t / DAY_SECOND;
            // With justday the seconds are replaced, so 1200 gives 2 days; without it, 900 shows
            // 900 seconds plus 1.5 days in parentheses, and 200 shows only seconds.
            if (day >= 0.5f)
            {
                if (justday)
                {
                    txt = string.Format(TFMgr.Get("{0:F0}天"), day);
                }
                else
                    txt += string.Format(TFMgr.Get("({0:F1}天)"), day);
            }

            return txt;
        }

        /// <summary>
        /// 获得出身数值改变
        /// </summary>
        /// <param name="story"></param>
        /// <returns></returns>
        public static string GetBackStoryLogicDesc(NpcBackstoryData story)
        {
            // All lines sit inside one font color tag opened here and closed after both loops.
            string txt = "\n\n<font color=#9e6404>";
            // Each non-zero base property change becomes one line; positive values get an explicit
            // plus sign, and negative ones already carry their minus.
            for (int i = 0; i < story.BaseProperty.Length; i++)
            {
                int base_ = story.BaseProperty[i];
                if (base_ != 0)
                {
                    txt += string.Format("{2}    {0}{1}\n",
                        base_ > 0 ? "+" : string.Empty, base_, GetBasePropertyName((g_emNpcBasePropertyType)i));
                }
            }

            // Skill changes are named with the non-disciple skill texts whatever rank the npc
            // holds.
            for (int i = 0; i < story.SkillLevel.Length; i++)
            {
                int skill_ = story.SkillLevel[i];
                if (skill_ != 0)
                {
                    txt += string.Format("{2}    {0}{1}\n",
                        skill_ > 0 ? "+" : string.Empty, skill_, GetSkillName((g_emNpcSkillType)i, false));
                }
            }
            txt += "</font>";
            return txt;
        }

        /// <summary>
        /// Applies one damage entry to an npc. A specific part kind picks a random part of that
        /// kind and stops when none exists; kind Any uses the named part instead; with neither, no
        /// damage is added.
        /// </summary>
        public static void AddDamage2Npc(Npc npc, NpcDamagePackUnit damage, float basep = 1f, string from = null, bool fight = false)
        {
            if (npc.IsPuppet) return;

            NpcBodyData.NpcDamage dam = null;
            if (damage.PartKind != g_emBodyPartKind.Any)
            {
                NpcBodyData.NpcBodyPart part = npc.PropertyMgr.BodyData.RandomPart(damage.PartKind);
                if (part == null) return;

                
                dam = npc.PropertyMgr.BodyData.AddDamage(part, damage.Name, basep, true, fight, 0f, 0f);
            }
            else if (!string.IsNullOrEmpty(damage.PartName))
            {
               
                dam = npc.PropertyMgr.BodyData.AddDamage(damage.PartName, damage.Name, basep, true, fight, 0f, 0f);
            }

            // Source text is set only when a damage record was created and a source was given.
            if(dam != null && from != null)
            {
                if(!string.IsNullOrEmpty(damage.DescTags))
                {
                    // DescTags is a comma-separated list; one tag is picked at random and
                    // formatted together with the source text.
                    string[] tags = damage.DescTags.Split(',');
                    dam.From = string.Format(TFMgr.Get("{0}的{1}"), from, tags[UnityEngine.Random.Range(0, tags.Length)]);
                }
                else
                {
                    dam.From = from;
                }
            }
        }

        /// <summary>
        /// Rolls at most one damage from a weighted list and applies it through AddDamage2Npc.
        /// </summary>
        public static void RandomDamage(Npc npc, List<NpcDamagePackUnit> damages, float basep = 1f, string from = null, bool fight = false, float happenoffset = 1)
        {
            if (npc.IsPuppet) return;

            if (GameMain.Instance.AllGod)
                return;

            // Zero base power, a null or empty list, or an invalid npc means no roll at all.
            if (basep == 0 || damages == null || damages.Count == 0 || npc == null || !npc.IsValid) return;
            // The total starts at 1, which adds a weight-1 stretch beyond the last entry where the
            // roll selects nothing.
            float all = 1f;

            for (int i = 0; i < damages.Count; i++)
            {
                float ra = damages[i].Rate;
                // happenoffset scales only named entries, so raising it makes real damage likelier
                // against both unnamed entries and the built-in weight of 1.
                if (happenoffset != 1 && !string.IsNullOrEmpty(damages[i].Name))
                {
                    ra *= happenoffset;
                }
                all += ra;
            }

            // Example: rates 2 and 3 give a total of 6; a roll of 4.5 passes 2 and stops at the
            // running sum 5, choosing the second entry, while a roll above 5 runs off the end and
            // adds nothing.
            float rate = World.RandomRange(0f, all);
            float _rate = 0f;
            for (int i = 0; i < damages.Count; i++)
            {
                float ra = damages[i].Rate;
                // The scaling is repeated so the running sum grows exactly as the total above was
                // built.
                if (happenoffset != 1 && !string.IsNullOrEmpty(damages[i].Name))
                {
                    ra *= happenoffset;
                }
                _rate += ra;
                if (_rate >= rate)
                {
                    // An empty-named entry is a no-damage outcome that still uses up the roll.
                    if (string.IsNullOrEmpty(damages[i].Name))//NOTHING
                    {
                        break;
                    }
                    AddDamage2Npc(npc, damages[i], basep, from, fight);
                    break;
                }
            }
        }

        /// <summary>
        /// Same edges as GetNpcGongPower: 10 and above gives God, 7 to 9 Dan2, 4 to 6 Dan1, and
        /// anything lower Qi; God2 and None are never returned.
        /// </summary>
        public static g_emGongStageLevel GetGongStageLevel(int level)
        {
            if (level >= DefectionDissatisfactionCount)
            {
                return g_emGongStageLevel.God;
            }
            if (level >= 7)
            {
                return g_emGongStageLevel.Dan2;
            }
            if (level >= 4)
            {
                return g_emGongStageLevel.Dan1;
            }
            return g_emGongStageLevel.Qi;
        }

        public static string GetStuffFrom(g_emItemLable lable)
        {
            // A null source list gives a fallback text; otherwise names are joined, each followed
            // by a space, and an empty list gives an empty string.
            List<string> names = ThingMgr.Instance.GetItemFrom(lable);
            if(names == null)
            {
                return TFMgr.Get("采集或者历练");
            }
            else
            {
                string ret = string.Empty;
                foreach(var v in names)
                {
                    ret += v + " ";
                }
                return ret;
            }
        }

        /// <summary>
        /// Builds a materials tooltip in two optional sections, alternative main materials first
        /// and required items second, reading current stock from the warehouse for each line.
        /// </summary>
        public static string GetBeMadeTip(ThingBeMadeData data)
        {
            string txt = string.Empty;
            if (data.StuffCategories != null && data.StuffCategories.Count>0)
            {
                txt += TFMgr.Get("<font color=#B65704>可选主材料(或):\n</font>");

                for (int i = 0; i < data.StuffCategories.Count; i++)
                {
                    var s = data.StuffCategories[i];
                    int c = World.Instance.Warehouse.GetItemLableCount(s.name);
                    string f = string.Empty;
                    // Zero or negative stock adds a red marker and the label's sources from
                    // GetStuffFrom.
                    if (c <= 0)
                    {
                        f = string.Format(TFMgr.Get("[color=#FF0000](无库存)[/color]\n[color=#604343]来源：{0}[/color]"), GetStuffFrom(s.name));
                    }

                    txt += string.Format("{0}{1}\n", GetItemLalbeName(s.name), f);
                }
            }

            if (data.CostItems != null && data.CostItems.Count>0)
            {
                txt += TFMgr.Get("<font color=#B65704>必须材料:\n</font>");
                for (int i = 0; i < data.CostItems.Count; i++)
                {
                    var ic = data.CostItems[i];
                    if (!string.IsNullOrEmpty(ic.name))
                    {
                        ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Item, ic.name);
                        int c = World.Instance.Warehouse.GetItemCount(ic.name);
                        // Named items print count, display name and current stock in parentheses.
                        txt += string.Format("{1} {0} ({2})\n", def.ThingName, ic.count, c);
                    }
                    else
                    {
                        // Entries without a name print their tag and level range instead.
                        txt += string.Format("Tag:{0}({1}-{2})", ic.tag, ic.minlevel, ic.maxlevel);
                    }
                }
            }

            return txt;
        }

        /// <summary>
        /// Bands: 16 and above, 11 to 15, 6 to 10, 1 to 5, and 0 or below.
        /// </summary>
        public static string GetSkillLevelDes(int l)
        {
            if (l>=16)
            {
                return TFMgr.Get("神乎其技");
            }
            if(l>=11)
            {
                return TFMgr.Get("大师");
            }
            if (l >= 6)
            {
                return TFMgr.Get("精通");
            }
            if (l >= 1)
            {
                return TFMgr.Get("入门");
            }
            return TFMgr.Get("外行");
        }

        public static g_emFengshuiRank GetBuildingFengshui(float l)
        {
            // Band lookup through GetValueByMap on BuildingFengShuiRankMap, so 0.5 gives Good.
            return GetValueByMap(BuildingFengShuiRankMap, l);
        }
        public static g_emFengshuiRank GetRoomFengshui(float l)
        {
            // Band lookup on RoomFengShuiRankMap, the only rank map with a None band at the
            // bottom.
            return GetValueByMap(RoomFengShuiRankMap, l);
        }

        public static g_emFengshuiRank GetSchoollFengshui(float l)
        {
            // Band lookup on SchoolShuiRankMap, so 3 gives VeryGood.
            return GetValueByMap(SchoolShuiRankMap, l);
        }

        /// <summary>
        /// 添加一个临时的替换文本
        /// </summary>
        /// <param name="name"></param>
        /// <param name="v"></param>
        public static void AddFixedStoryTempDic(string name, string v)
        {
            // Dictionary.Add throws ArgumentException on a repeated name, so
            // ClearFixedStoryTempDic must run before the same name is added again.
            TempFixedDec.Add(name, v);
        }

        /// <summary>
        /// 清理临时文本
        /// </summary>
        public static void ClearFixedStoryTempDic()
        {
            // Empties the shared table that GetFixedStory falls back to when no extxts are passed.
            TempFixedDec.Clear();
        }
        /// <summary>
        /// Fills story placeholders in a fixed order: the first npc's name and pronouns, then
        /// npc2's, then [TXT], then either extxts or, only when extxts is null, the shared
        /// TempFixedDec.
        /// </summary>
        public static string GetFixedStory(Npc npc,string txt,Npc npc2 = null,string extxt = null, Dictionary<string, string> extxts = null)
        {
            if(string.IsNullOrEmpty(txt))
            {
                // Null or empty text comes back unchanged.
                return txt;
            }
            if(npc!=null)
            {
                // A Female npc gets the female pronoun text and every other sex value the male
                // one.
                txt = txt.Replace("[NAME]", npc.Name);
                txt = txt.Replace("[ITS]", npc.Sex == g_emNpcSex.Female?TFMgr.Get("她的"):TFMgr.Get("他的"));
                txt = txt.Replace("[IT]", npc.Sex == g_emNpcSex.Female ? TFMgr.Get("她") : TFMgr.Get("他"));
            }
            // When npc2 is null its placeholders stay in the text.
            if (npc2 != null)
            {
                txt = txt.Replace("[HENAME]", npc2.Name);
                txt = txt.Replace("[HIS]", npc2.Sex == g_emNpcSex.Female ? TFMgr.Get("她的") : TFMgr.Get("他的"));
                txt = txt.Replace("[HE]", npc2.Sex == g_emNpcSex.Female ? TFMgr.Get("她") : TFMgr.Get("他"));
            }
            if(!string.IsNullOrEmpty(extxt))
            {
                txt = txt.Replace("[TXT]", extxt);
            }
            // A non-null extxts replaces TempFixedDec for this call even when it is empty.
            if(extxts != null)
            {
                foreach(var dic in extxts)
                {
                    txt = txt.Replace(dic.Key, dic.Value);
                }
            }
            else
            {
                foreach (var dic in TempFixedDec)
                {
                    txt = txt.Replace(dic.Key, dic.Value);
                }
            }

            // Finally turns the two-character sequence of backslash and n into a real newline.
            return txt.Replace(@"\n", "\n");
        }

        /// <summary>
        /// 随机获得场景Spr路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFixedPath(string path, int index = -1)
        {
            // Null or empty input gives null.
            if (string.IsNullOrEmpty(path)) return null;

            //从新根据路径格式化路径文字
            path = path.Trim();
            // Line breaks and tabs are removed entirely and backslashes become forward slashes
            // before splitting.
            path = path.Replace("\n", "");
            path = path.Replace("\r", "");
            path = path.Replace("\t", "");
            path = path.Replace(@"\", "/");

            // Semicolons separate alternatives: "a.png; b.png" splits into "a.png" and " b.png",
            // and the chosen one is trimmed afterwards.
            string[] arrs = path.Split(';');
            if(index == -1)
            {
                // An index of -1 picks a random alternative; any other index is used as given and
                // throws IndexOutOfRangeException when out of range.
                index = World.RandomRange(0,arrs.Length);
            }
            
            path = arrs[index];

            path = path.Trim();
         
            return path;
        }
        /// <summary>
        /// Same cleaning and split as the other overload, but always picks at random and reports
        /// the chosen index; index stays -1 when the path is null or empty.
        /// </summary>
        public static string GetFixedPath(string path, out int index)
        {
            index = -1;
            if (string.IsNullOrEmpty(path)) return null;

            //从新根据路径格式化路径文字
            path = path.Trim();
            path = path.Replace("\n", "");
            path = path.Replace("\r", "");
            path = path.Replace("\t", "");
            path = path.Replace(@"\", "/");

            string[] arrs = path.Split(';');
            index = World.RandomRange(0, arrs.Length);
          
            path = arrs[index];

            path = path.Trim();

            return path;
        }

        /// <summary>
        /// 判断一个床是否能睡npc--0有异性不可睡1可以睡2异性夫妻3异性恋人
        /// </summary>
        /// <param name="bed"></param>
        /// <param name="npc"></param>
        /// <returns></returns>
        public static int CanShareThisBed(BuildingThing bed, Npc npc)
        {
            // The first other owner of a different sex decides the answer: Spouse gives 2, else
            // Lover gives 3, else 0. If every other owner shares npc's sex, or there are none, the
            // result is 1.
            foreach (var owner in bed.Owners)
            {
                if (owner == npc) continue;
                if (owner.Sex != npc.Sex)
                {
                    var ship = npc.PropertyMgr.RelationData.GetRelationShip(owner);
                    if(ship != null)
                    {
                        // Spouse is checked before Lover, so a relationship holding both gives 2.
                        if (ship.Contains("Spouse"))
                        {
                            return 2;
                        }
                        if (ship.Contains("Lover"))
                        {
                            return 3;
                        }
                    }
                 
                    return 0;
                }
            }

            return 1;
        }
        /// <summary>
        /// Non-disciples may always share; a disciple may share only when every other owner is a
        /// spouse or lover, with sex not considered.
        /// </summary>
        public static bool CanShareThisRoom(AreaRoom room, Npc npc)
        {
            if (npc.Rank != g_emNpcRank.Disciple)
                return true;

            foreach (var owner in room.m_lisOwner)
            {
                if (owner == npc) continue;
                var ship = npc.PropertyMgr.RelationData.GetRelationShip(owner);
                if (ship != null)
                {
                    if (ship.Contains("Spouse"))
                    {
                        continue;
                    }
                    if (ship.Contains("Lover"))
                    {
                        continue;
                    }
                }

                return false;
            }

            return true;
        }
        /// <summary>
        /// None on either side gives None and equal kinds give Same; otherwise the second kind's
        /// int is looked up in ElementBornMap, then ElementContraryMap. With over at int 1, f at
        /// int 3 gives Born and f at int 2 gives Contrary; an int missing from the maps throws
        /// KeyNotFoundException.
        /// </summary>
        public static g_emElementRelation CheckElementRelation(g_emElementKind f, g_emElementKind over)
        {
            if (f == g_emElementKind.None || over == g_emElementKind.None)
                return g_emElementRelation.None;
            if (f == over)
                return g_emElementRelation.Same;
            else if (ElementBornMap[(int)over] == (int)f)
                return g_emElementRelation.Born;
            else if (ElementContraryMap[(int)over] == (int)f)
                return g_emElementRelation.Contrary;

            // Kinds that match neither map give None.
            return g_emElementRelation.None;
        }

        /// <summary>
        /// Threshold lookup over a float-keyed table walked in enumeration order: the first entry
        /// whose key is not above x wins, so the tables it reads list keys from high to low.
        /// </summary>
        public static T GetValueByMap<T>(Dictionary<float, T> valuemap, float x)
        {
            T vR = default(T);
            foreach (var keyval in valuemap)
            {
                if (x >= keyval.Key)
                {
                    return keyval.Value;
                }
                // Each miss records that entry's value, so when x is below every key the value of
                // the last entry visited is returned; default(T) comes back only for an empty
                // table.
                vR = keyval.Value;
            }
            return vR;
        }

        /// <summary>
        /// Down and any other direction give no flags; Left flips on X, Up rotates 90, and Right
        /// rotates 90 and also flips on X.
        /// </summary>
        public static eTileFlags Dir2TileFlag(g_emThingDir dir)
        {
            eTileFlags f = eTileFlags.None;
            if (dir == g_emThingDir.Left)
            {
                f = eTileFlags.FlipX;
            }
            else if (dir == g_emThingDir.Up)
            {
                f = eTileFlags.Rotate90;
            }
            else if (dir == g_emThingDir.Right)
            {
                f = eTileFlags.Rotate90 | eTileFlags.FlipX;
            }

            return f;
        }
    }
}
