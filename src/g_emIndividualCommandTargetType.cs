/*
 * Target kinds for individual commands: positions, walkable cells, NPCs, items or buildings.
 */
namespace XiaWorld
{
    public enum g_emIndividualCommandTargetType
    {
        Pos = 0,
        WalkAble = 1,   //可以行走的
        Npc = 2,
        Item = 3,
        Building = 4,
    }
}
