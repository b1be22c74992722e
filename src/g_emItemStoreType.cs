namespace XiaWorld
{
    /// <summary>
    /// 物品统计位置(资源统计数组的下标)
    /// </summary>
    public enum g_emItemStoreType
    {
        InWareHouse = 0,    //仓库中
    }
}
