namespace XiaWorld
{
    public enum g_emGameEventKind
    {
        None = 0,

        General, //一般事件

        Dangerous,//危险事件（NPC安保失职 || 修炼失败）

        Serious, //严重事件（害死人，命案）
    }
}
