namespace XiaWorld
{
    /// <summary>
    /// 游戏错误
    /// </summary>
    public enum g_emGameError
    {
        None = 0,
        LoadFail,   //读档失败
    }
}
