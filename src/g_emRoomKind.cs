/*
 * Room kinds as bit flags, so one value can hold several kinds; BedRoom starts at 2, not 1.
 */
namespace XiaWorld
{
    /// <summary>
    /// 房间类型
    /// </summary>
    [System.Flags]
    public enum g_emRoomKind
    {
        None = 0,
        BedRoom = 1 << 1,//起居室           
        AncestorRoom = 1 << 2,           
        WorkRoom = 1 << 3,
        BaoRoom = 1<<4 ,
        DanRoom = 1 << 5,
        Kitchen = 1 << 6,//厨房
        StorageRoom = 1 << 7//储藏室
    }
}
