namespace XiaWorld
{
    /// <summary>
    /// 物品使用类型
    /// </summary>
    public enum g_emItemKind
    {
        None = 0,
        Material,   //原料
        Equipment,  //装备
        Consumable, //消耗品
        Practice,   //修炼类
        Count,

    }
}
