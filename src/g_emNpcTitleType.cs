/*
 * NPC title kinds: Normal is 0, Tang is 1 and TangMaster is 2.
 */
namespace XiaWorld
{
    public enum g_emNpcTitleType
    {
        Normal = 0,
        Tang = 1,
        TangMaster = 2,


    }
}
