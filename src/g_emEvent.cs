/*
 * Event type codes, each member given an explicit integer from 0 to 48 with no gaps or repeats, so
 * each name maps to one value. Members are listed in value order, but related names such as
 * FightBodyBeHit and WillFightBodyBeHit sit far apart.
 */
namespace XiaWorld
{
    /// <summary>
    /// 事件类型定义
    /// </summary>
    public enum g_emEvent
    {
        /// <summary>
        /// None is 0, the default value of an unassigned g_emEvent field.
        /// </summary>
        None = 0,

        TestEvent = 1,//测试事件

        NpcPutDown = 2,//NPC放下物品
        FristMeet = 3,//第一次见面         

        ModifierMood = 4,//心情修正

        ModifierFavour = 5,//人气修改

        SelectNpc = 6,//当NPC被选择时

        DayChange = 7,

        NpcSleepBeDisturbed = 8,//NPC睡觉被打扰

        NpcHealthChanged = 9,//NPC受到外来事件影响生命发生变化                
        NpcDeath = 10,//NPC死亡

        ThingUpdate = 11,
        AreaUpdate = 12,

        BagUpdate = 13,//更新背包

        ThingUpdateGridKey = 14,

        /// <summary>
        /// 修正器发生变化
        /// </summary>
        ModifierEvent = 15,

        NpcPropertyChange = 16,

        NpcPracticeChange = 17,

        UpdateMainMenuThingInfo = 18,

        /// <summary>
        /// 刷新界面
        /// </summary>
        UpdateFrame = 19,

        EquipUpdate = 20,

        /// <summary>
        /// 扩散改变
        /// </summary>
        SpreadChange = 21,

        /// <summary>
        /// 外观改变
        /// </summary>
        UpdateNpcView = 22,

        /// <summary>
        /// 更新武器状态
        /// </summary>
        UpdateNpcWeapon = 23,

        FightBodyBeHit = 24,

        UpdateSchool = 25,

        GameSpeedChange = 26,

        SecretUpdate = 27,

        PlaceUpdate = 28,

        NpcBeKick = 29,

        NpcDefection = 30,

        /// <summary>
        /// The four Individual events take consecutive values 31 to 34.
        /// </summary>
        IndividualEnter = 31,
        IndividualLeave = 32,
        IndividualApply = 33,
        IndividualUpdate = 34,

        BagBegUpdate = 35,

        WeatherUpdate = 36,

        WarehouseItemChange = 37,

        BuildingAddTask = 38,

        AddMsg = 39,

        ShowNpcInfoUI = 40,

        NpcSlotChanged = 41,

        EsotericaChanged = 42,

        UpdateThingHUD = 43,

        HotKey = 44,

        TaskUpdate = 45,

        NpcGod = 46,

        /// <summary>
        /// Numbered 47, far from FightBodyBeHit at 24, because values are not grouped by topic.
        /// </summary>
        WillFightBodyBeHit = 47,

        /// <summary>
        /// Highest value, 48; a new event needs an unused number, since a repeated one would make
        /// two names equal.
        /// </summary>
        UpdateUIBntLine = 48,
    }
}
