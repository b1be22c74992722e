/*
 * Sorts of selectable things, numbered 1–9 after None; Count is 10, one past the last sort.
 */
namespace XiaWorld
{
    public enum g_emSelectThingSort
    {
        None = 0,
        Npc = 1,
        Item = 2,
        Building = 3,
        Plant = 4,
        StorageSpace = 5,
        PlantSpace = 6,
        RoomSpace = 7,
        TangSpace = 8,
        VBuilding = 9,

        Count = 10,
    }
}
