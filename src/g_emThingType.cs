/*
 * Thing categories valued 0–6; Unknown is an alias of None.
 */
namespace XiaWorld
{
    public enum g_emThingType
    {
        None = 0,
        Npc = 1,
        Item = 2,
        Plant = 3,
        Building = 4,
        Space = 5,
        CMD = 6,
        Unknown = None,
    }
}
