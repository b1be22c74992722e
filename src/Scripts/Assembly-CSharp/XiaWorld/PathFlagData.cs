/*
 * Splits the walkable cells of a map into connected regions, joined by up/down/left/right steps,
 * and gives each region a number from 1 upward. Unwalkable cells keep 0. Two cells with the same
 * nonzero number can reach each other. The labels are rebuilt for the whole map on the first
 * lookup after SetDirty, and walkability is checked through the map with this object's fog
 * setting.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 通行连通区：可走的格子按四邻连成片，每片一个编号（不可走的格子为 0），用来先判断两处是否走得通
    /// </summary>
    public class PathFlagData
    {
        private Map map;
        private bool fog;
        private int[] m_Flags;
        private bool m_bDirty = true;

        public PathFlagData(Map m, bool _fog)
        {
            map = m;
            fog = _fog;
        }

        public void SetDirty()
        {
            m_bDirty = true;
        }

        /// <summary>
        /// Invalid keys and unwalkable cells both return 0, so callers must treat 0 as "no region"
        /// and not compare it as a match.
        /// </summary>
        public int GetFlagNodeKey(int key)
        {
            if (!GridMgr.Inst.KeyVaild(key))
            {
                return 0;
            }
            if (m_bDirty || m_Flags == null)
            {
                Build();
            }
            return m_Flags[key];
        }

        /// <summary>
        /// A breadth-first flood fill from each unlabelled walkable cell. The scan starts at key 1
        /// because key 0 is no cell, and GetNeighbor never returns 0. The array is reallocated at
        /// the current GridCount, so a resized map is picked up too.
        /// </summary>
        private void Build()
        {
            int count = GridMgr.Inst.GridCount;
            m_Flags = new int[count];
            int flag = 0;
            Queue<int> q = new Queue<int>();
            for (int k = 1; k < count; k++)
            {
                if (m_Flags[k] != 0 || !map.CheckGridWalkAble(k, fog))
                {
                    continue;
                }
                flag++;
                m_Flags[k] = flag;
                q.Enqueue(k);
                while (q.Count > 0)
                {
                    int cur = q.Dequeue();
                    foreach (int n in GridMgr.Inst.GetNeighbor(cur))
                    {
                        if (m_Flags[n] != 0 || !map.CheckGridWalkAble(n, fog))
                        {
                            continue;
                        }
                        m_Flags[n] = flag;
                        q.Enqueue(n);
                    }
                }
            }
            m_bDirty = false;
        }
    }
}
