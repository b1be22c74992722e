/*
 * Saved state of one job: a KStateQ state and two integer slots, nP1 and nP2.
 */
namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 工作存档数据
    /// </summary>
    public class SL_Job
    {
        public KStateQ State;
        public int nP1;
        public int nP2;
    }
}
