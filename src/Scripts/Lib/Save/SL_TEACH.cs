/*
 * Saved tutorial progress: the integers in Finished, empty for a new save.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 教学存档数据
    /// </summary>
    public class SL_TEACH
    {
        public List<int> Finished = new List<int>();
    }
}
