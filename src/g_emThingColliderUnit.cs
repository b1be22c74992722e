/*
 * Per-cell collider shape: Base plus two empty-space bits that combine with |, for example
 * Base_Center_Workspace_ is 1 | 2 | 4 = 7.
 */
namespace XiaWorld
{
/// <summary>
/// 物品锚点形状
/// </summary>
public enum g_emThingColliderUnit
{
    Empty = 0,
    Base = 1,//占据块

    EmptyCenter = 1 << 1,           //NPC可直接穿透的区域不能用（缝）进行使用
    EmptyWorkspace = 1 << 2,        //如果硬是需要进行缝设定的话，相同块内的偏移，

    Base_Center = Base | EmptyCenter,

    Base_Workspace = Base | EmptyWorkspace,

    Center_Workspace = EmptyCenter | EmptyWorkspace,

    Base_Center_Workspace_ = Base | EmptyCenter | EmptyWorkspace,
}


}
