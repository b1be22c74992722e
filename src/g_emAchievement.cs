namespace XiaWorld
{
    /// <summary>
    /// 代码中直接解锁的成就ID(Settings/World/Achievement.txt中的ID)
    /// </summary>
    public enum g_emAchievement
    {
        Nianshou_1 = 1, //年兽
        MenZhai = 2,    //门派等级:宅
        MenPai = 3,     //门派等级:派
        MenDong = 4,    //门派等级:洞天
    }
}
