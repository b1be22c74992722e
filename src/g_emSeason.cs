/*
 * The four seasons numbered 1–4 in order, with None as 0.
 */
namespace XiaWorld
{
    public enum g_emSeason
    {
        None = 0,
        Spring = 1,
        Summer = 2,
        Autumn = 3,
        Winter = 4,
    }
}
