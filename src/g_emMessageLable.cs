namespace XiaWorld
{
    /// <summary>
    /// 游戏消息ID(MessageMgr)
    /// </summary>
    public enum g_emMessageLable
    {
        Jiangling = 1,  //降灵
    }
}
