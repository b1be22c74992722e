namespace XiaWorld
{
    /// <summary>
    /// 肢体缺失程度(与CheckSpecialFlag返回的数量比较)
    /// </summary>
    public enum g_emNpcLimb
    {
        None = 0,
        Work = 2,   //无法工作
    }
}
