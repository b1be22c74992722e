/*
 * Health state bit flags; Normal is 0, and None, Alive, Health and Healthy are aliases of it.
 */
namespace XiaWorld
{
	[System.Flags]
    public enum g_emNpcHealthState
    {
        Normal = 0,
        Downed = 1 << 1, //倒地
        Coma = 1 << 2, //昏迷
        Dying = 1 << 3, //濒死
		Demon = 1 << 4,	//入魔
        None = Normal,
        Alive = Normal,
        Health = Normal,
        Healthy = Normal,
    }
}
