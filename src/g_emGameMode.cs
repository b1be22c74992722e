namespace XiaWorld
{
    //游戏模式定义
    public enum g_emGameMode
    {
        Normal,   //普通模式
        HardCore, //困难模式
        Challenge,//挑战模式
        Build,//Build模式
        Play = Normal,//游戏中(普通模式)
    }
}
