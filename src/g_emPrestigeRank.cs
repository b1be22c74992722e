/*
 * Prestige ranks run from −4 to 4, skipping 0, which is None; Xiaxing and Hundaozei alias Rank11
 * and Rank21.
 */
namespace XiaWorld
{
/// <summary>
/// 威望评级档次
/// </summary>
public enum g_emPrestigeRank
{
    None = 0,
    Rank13  =  4,
    Rank12  =  3,
    Rank11  =  2,
    Rank0   =  1,
    Rank01  = -1, 
    Rank21  = -2,
    Rank22  = -3,
    Rank23  = -4,
    Xiaxing = Rank11, //正道
    Hundaozei = Rank21, //邪道
}
}
