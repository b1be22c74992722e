/*
 * Keys 0–14 for school data entries, grouped by blank lines, with each member given an explicit
 * and distinct value.
 */
namespace XiaWorld
{
    public enum g_emSchoolData
    {
        NumWorker = 0,
        NumDisciple = 1,
        NumDie = 2,

        KillNormal = 3,
        KillDisciple = 4,
        Help = 5,
        Explore = 6,
        FoundPlace = 7,

        FoundEsoterica = 8,
        Fabao = 9,
        Danyao = 10,
        Fu = 11,
        Magic = 12,

        WaitReceive = 13,
        WaitAccept = 14,
    }
}
