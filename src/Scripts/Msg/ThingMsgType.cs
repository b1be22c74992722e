namespace XiaWorld
{
    /// <summary>
    /// 物体（角色）身上的消息编号，对应 Settings/Ui/NpcUIEvent.txt 的 ID
    /// </summary>
    public static class ThingMsgType
    {
        //角色陷入某种失常状态（参数为状态名）
        public const int NpcDesiease = 36;
    }
}
