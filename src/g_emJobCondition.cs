namespace XiaWorld
{
    public enum g_emJobCondition
    {
        None=0,

        Ongoing,      //进行中
        Succeeded,   //成功了
        Interrupt,   //中断的
        Errored,     //错误的
    }
}
