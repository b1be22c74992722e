namespace XiaWorld
{
    public enum g_emTimePlanning
    {
        None = 0,
        Sleep,      //睡觉
        Eat,        //吃饭
        Practice,   //修炼

        Count,
        Free = None,      //空闲
        Undefined = None, //未安排
    }
}
