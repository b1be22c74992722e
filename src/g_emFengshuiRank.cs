namespace XiaWorld
{
    //风水档次
    public enum g_emFengshuiRank
    {
        None = 0,
        Best = 1, //上上
        VeryGood = 2,  //上
        Good = 3,      //中
        Bad = 4,       //下
        VeryBad = 5,   //下下
        Worst = 6,   //下下下
    }

}
