/*
 * Keeps per-cell values only for cells that have one, in a dictionary keyed by cell key, so a
 * sparse layer costs nothing for empty ground. Setting null removes the entry. GetExistDataKeys
 * returns a fresh copy of the keys, so callers may remove entries while looping over it.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 只为有数据的格子保存数据
    /// </summary>
    public class GridManagerEx<T>
    {
        private Dictionary<int, T> m_Data = new Dictionary<int, T>();

        public T GetGridData(int key, T def = default(T))
        {
            T v;
            if (m_Data.TryGetValue(key, out v))
            {
                return v;
            }
            return def;
        }

        public void SetGridData(int key, T value)
        {
            // For a non-nullable value type T this test is never true, so such values are always
            // stored, even when they equal default.
            if (value == null)
            {
                m_Data.Remove(key);
                return;
            }
            m_Data[key] = value;
        }

        public void RemoveGridData(int key)
        {
            m_Data.Remove(key);
        }

        public List<int> GetExistDataKeys()
        {
            return new List<int>(m_Data.Keys);
        }

        public bool IsVaild(int key)
        {
            return GridMgr.Inst.KeyVaild(key);
        }

        public void Clear()
        {
            m_Data.Clear();
        }
    }
}
