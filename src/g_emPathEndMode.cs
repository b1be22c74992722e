namespace XiaWorld
{
/// <summary>
/// 寻路结束模式
/// </summary>
public enum g_emPathEndMode
{
    None = 0,
    OnPos,//在目标占据的位置

    Touch,//邻居或目标

    TouchOnly,

    AroundTouchOnly,

    Immediately,//立即(点击寻路)
    Path_EndByGroup,//到达目标所在的连通区域
    Path_EndByRadius,//到达目标周围
    NULL = None,
}

}
