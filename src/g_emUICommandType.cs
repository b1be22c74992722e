namespace XiaWorld
{
    /// <summary>
    /// UI区域操作指令类型
    /// </summary>
    public enum g_emUICommandType
    {
        Log = 0,//砍(伐)
        Mine = 1,//采矿
        Cutoff = 2,//收割
        Harvest = 3,//采摘
        Dismantle = 4,//拆除
        AreaStorage = 5,//区域存储
        AreaPlant = 6,//区域种植

        DiscipleAreaPlant = 7, //NPC自己选择种什么

        RemoveFloor = 8,//移除铺设
        RemoveStorageArea = 9,//移除区域存储
        RemovePlantArea = 10,//移除区域种植

        RemoveDiscipleAreaPlant = 11,   //移除弟子区域种植

        CancelCMD = 12,//取消命令

        Explore = 13,//历练
        OutFire = 14,//出火
        Hunting = 15,//猎杀
        Melting = 16,//熔化

        AreaTang = 17,//区域庭院
        RemoveTangArea = 18, //取消区域庭院

        ClearPlant = 19, //清理多余的种植区域
        ClearBuilding = 20, //清理多余的建筑区域
        ClearItem = 21, //清理多余的物品
        ClearMine = 22, //清理多余的挖矿矿区
        ClearFloor = 23, //清理多余多余的地板区域
    }
}
