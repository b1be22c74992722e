/*
 * Terrain bit flags; Water and GroundShallowWater are unions of other flags, so test them with
 * bitwise AND rather than with equality.
 */
namespace XiaWorld
{
[System.Flags]
public enum g_emTerrainType
{
    None = 0,

    Ground = 1 << 1, //陆地

    DepthWater = 1 << 2, //深水

    ShallowWater = 1 << 3, //浅水

    Floor = 1 << 4, //地板
    
    Water = DepthWater | ShallowWater,

    GroundShallowWater = Ground | ShallowWater,
    Courier = 1 << 5, //载体
    Ter = 1 << 6, //载体地形
}

}
