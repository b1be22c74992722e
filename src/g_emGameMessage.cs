namespace XiaWorld
{
    /// <summary>
    /// 游戏消息ID(MessageMgr)
    /// </summary>
    public enum g_emGameMessage
    {
        CoupleWalker = 1,   //道侣来访
        JoinSchool = 2,     //加入门派
    }
}
