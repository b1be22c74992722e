/*
 * Stores one value per map cell in a flat array indexed by cell key. The array is allocated only
 * on the first write, sized to GridMgr.Inst.GridCount, and replaced by a larger copy if the map
 * later grows. Reads before any write, or with a key outside the array, return the caller's
 * default.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 每格一份数据（地图大小的数组，用到时才分配）
    /// </summary>
    public class GridManager<T>
    {
        private T[] m_Data;

        public T GetGridData(int key, T def = default(T))
        {
            if (m_Data == null || key < 0 || key >= m_Data.Length)
            {
                return def;
            }
            return m_Data[key];
        }

        public void SetGridData(int key, T value)
        {
            // The array is rebuilt only when it is shorter than the current cell count, and old
            // values are copied across. A later Init with a smaller map keeps the longer array.
            if (m_Data == null || m_Data.Length < GridMgr.Inst.GridCount)
            {
                T[] data = new T[GridMgr.Inst.GridCount];
                if (m_Data != null)
                {
                    System.Array.Copy(m_Data, data, m_Data.Length);
                }
                m_Data = data;
            }
            // Key 0 is accepted here and in GetGridData, although IsVaild rejects it.
            if (key < 0 || key >= m_Data.Length)
            {
                return;
            }
            m_Data[key] = value;
        }

        public bool IsVaild(int key)
        {
            return GridMgr.Inst.KeyVaild(key);
        }
    }
}
