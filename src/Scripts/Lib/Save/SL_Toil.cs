/*
 * Saved state of a toil: a KStateQ state, three integer slots nP1 to nP3, and one string slot sP1.
 */
namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// Toil存档数据
    /// </summary>
    public class SL_Toil
    {
        public KStateQ State;
        public int nP1;
        public int nP2;
        public int nP3;
        public string sP1;
    }
}
