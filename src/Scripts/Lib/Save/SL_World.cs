/*
 * Saved world section: the World object, the thing, area and command records, and the fog array.
 */
namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 世界存档数据
    /// </summary>
    public class SL_World
    {
        public World world;
        public SL_Things thing;
        public SL_Areas areas;
        public SL_CMDs cmds;
        public int[] fog;
    }
}
