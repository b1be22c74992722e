namespace XiaWorld
{
    /// <summary>
    /// 物体碰撞类型
    /// </summary>
    public enum g_emColliderKind
    {
        None = 0,
        NoPass,     //不可通行
        Slow,       //减速
        Across,     //可穿越
        ThrowOver,  //可越过
    }
}
