/*
 * School levels 1–3; Level1 to Level3 are aliases of Zhai, Pai and Dong.
 */
namespace XiaWorld
{
    public enum g_emSchoolLevel
    {
        None = 0,
        Zhai = 1,
        Pai = 2,
        Dong = 3,
        Level1 = Zhai,
        Level2 = Pai,
        Level3 = Dong,
    }
}
