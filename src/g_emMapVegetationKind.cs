namespace XiaWorld
{
    /// <summary>
    /// 地图覆盖类型
    /// </summary>
    public enum g_emMapVegetationKind
    {
        None = 0,
        Area = 1,   //区域
    }
}
