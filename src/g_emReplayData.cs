namespace XiaWorld
{
    /// <summary>
    /// 回放数据类
    /// </summary>
    public enum g_emReplayDataType
    {
        MouseOnMap = 0,//地图鼠标操作数据
        ChangeMode = 1,//改变模式数据
        BuildingProduce = 2,//修改建筑产品类型数据
        ThingBnt = 3,//点击物品操作按钮数据
        NpcJob = 4,//修改NPC工作数据
        SchoolPlan = 5,//修改学派计划数据
        PlantArea = 6,//设置种植区
        StorageArea = 7,//设置储存区
        NpcRandom = 8,
    }
}
