namespace XiaWorld
{
    public enum g_emNeedType
    {
        None = 0,   

        Food = 1,       //食物
        Water = 2,      //水分
        Rest = 3,       //休息
        Fun = 4,        //娱乐
        Practice = 5,   //修炼

        MindState = 6,  //心境
        Demons = 7,     //魔性
    }
}
