namespace XiaWorld
{
    public enum g_emNpcCamp
    {
        None = 0,
        Player = 1,  //玩家
        Friend = 2,  //友方
        Enemy = 3,  //敌方
    }
}
