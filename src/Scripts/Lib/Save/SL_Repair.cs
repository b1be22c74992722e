/*
 * Saved repair data: the integers kept in _UnNeedRepairID, empty by default.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 修复存档数据
    /// </summary>
    public class SL_Repair
    {
        public List<int> _UnNeedRepairID = new List<int>();
    }
}
