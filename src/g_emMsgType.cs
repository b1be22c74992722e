namespace XiaWorld
{
    /// <summary>
    /// 头顶消息ID(MsgMgr)
    /// </summary>
    public enum g_emMsgType
    {
        GetItem = 1,    //获得物品
        Prophesy = 2,   //预言
    }
}
