/*
 * Magic grading with None, Good, Bad and VeryBad valued 0–3.
 */
namespace XiaWorld
{
    public enum g_emMagicKind
    {
        None = 0,
        Good = 1,
        Bad = 2,
        VeryBad = 3,
    }
}
