/*
 * Tracks how much of a fixed total has been reserved and by whom, keyed by the reserving unit's
 * ID. Lock grants at most FreeCount. UnLock, UnLockAllByOwner and UnLockAll give amounts back.
 * ChangeTotalCount resizes the total and either leaves reservations as they are or trims them to
 * fit. FixNpcJobLock drops reservations held by things that are gone, and by NPCs no longer
 * running a named job. Only the total, the owner ID and the reservation map are serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 数量锁：总数里有多少已被哪些单位预定
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LockTool
    {
        [JsonProperty]
        public int ToltalCount { get; private set; }

        [JsonProperty]
        public int OwenerID { get; set; }

        /// <summary>
        /// Maps unit ID to reserved count. An entry is removed as soon as its count would reach
        /// zero or less, so a present key always holds a positive count and IsLocked means some
        /// amount is reserved.
        /// </summary>
        [JsonProperty]
        private Dictionary<int, int> m_mapLocks = new Dictionary<int, int>();

        /// <summary>
        /// Parameterless constructor used when deserializing; the total stays 0 until set.
        /// </summary>
        public LockTool()
        {
        }

        public LockTool(int total, ILockUnit owner)
        {
            ToltalCount = total;
            // A null owner is stored as ID 0.
            OwenerID = owner != null ? owner.ID : 0;
        }

        public int LockCount
        {
            get
            {
                // Summed on every read rather than cached, so it always matches the map.
                int c = 0;
                foreach (var v in m_mapLocks)
                {
                    c += v.Value;
                }
                return c;
            }
        }

        public int FreeCount
        {
            // Clamped at zero because ChangeTotalCount with keep left true can shrink the total
            // below the amount already locked.
            get { return System.Math.Max(0, ToltalCount - LockCount); }
        }

        public bool IsLocked
        {
            get { return m_mapLocks.Count > 0; }
        }

        public bool IsLockedBy(ILockUnit unit)
        {
            return unit != null && m_mapLocks.ContainsKey(unit.ID);
        }

        public int GetLockCount(ILockUnit unit)
        {
            int c = 0;
            if (unit != null)
            {
                m_mapLocks.TryGetValue(unit.ID, out c);
            }
            return c;
        }

        /// <summary>
        /// 锁定 count 个，超过空闲数时只锁空闲的部分，返回实际锁定数
        /// </summary>
        public int Lock(ILockUnit unit, int count = 1)
        {
            if (unit == null)
            {
                return 0;
            }
            // Grants can be partial: with a total of 5 and 3 locked, Lock(unit, 4) records 2 more
            // and returns 2. A zero or negative request returns 0 without touching the map.
            count = System.Math.Min(count, FreeCount);
            if (count <= 0)
            {
                return 0;
            }
            int old;
            m_mapLocks.TryGetValue(unit.ID, out old);
            m_mapLocks[unit.ID] = old + count;
            return count;
        }

        public void UnLock(ILockUnit unit, int count = 1)
        {
            if (unit == null)
            {
                return;
            }
            int old;
            if (!m_mapLocks.TryGetValue(unit.ID, out old))
            {
                return;
            }
            // Unlocking more than the unit holds just removes its entry, so a count never goes
            // negative.
            old -= count;
            if (old <= 0)
            {
                m_mapLocks.Remove(unit.ID);
            }
            else
            {
                m_mapLocks[unit.ID] = old;
            }
        }

        /// <summary>
        /// 释放该单位的全部锁定，返回释放的数量
        /// </summary>
        public int UnLockAllByOwner(ILockUnit unit)
        {
            int c;
            if (unit == null || !m_mapLocks.TryGetValue(unit.ID, out c))
            {
                return 0;
            }
            // The whole count is returned so the caller knows how much was freed.
            m_mapLocks.Remove(unit.ID);
            return c;
        }

        public void UnLockAll()
        {
            m_mapLocks.Clear();
        }

        /// <summary>
        /// 改变总数；keep 为 false 时，超出新总数的锁定被释放
        /// </summary>
        public void ChangeTotalCount(int total, bool keep = true)
        {
            ToltalCount = System.Math.Max(0, total);
            if (keep)
            {
                return;
            }
            // Only the excess is released. If the locks still fit the new total, nothing changes.
            int over = LockCount - ToltalCount;
            if (over <= 0)
            {
                return;
            }
            // Keys are copied because entries are changed or removed while iterating. Excess is
            // taken from entries in the map's enumeration order. For example, a total of 10 with
            // A=4 then B=5, shrunk to 6, gives an excess of 3, so A drops to 1 and B keeps 5.
            foreach (int id in new List<int>(m_mapLocks.Keys))
            {
                int c = m_mapLocks[id];
                int sub = System.Math.Min(c, over);
                over -= sub;
                if (c - sub <= 0)
                {
                    m_mapLocks.Remove(id);
                }
                else
                {
                    m_mapLocks[id] = c - sub;
                }
                if (over <= 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// 释放那些已不在做这项工作（或已不在）的角色的锁
        /// </summary>
        public void FixNpcJobLock(string jobname)
        {
            // Keys are copied so entries can be removed during the loop. Valid things that are not
            // an Npc keep their locks.
            foreach (int id in new List<int>(m_mapLocks.Keys))
            {
                Thing t = ThingMgr.Instance.FindThingByID(id);
                if (t == null || !t.IsValid)
                {
                    m_mapLocks.Remove(id);
                    continue;
                }
                Npc npc = t as Npc;
                if (npc == null)
                {
                    continue;
                }
                var job = npc.JobEngine != null ? npc.JobEngine.CurJob : null;
                // The job is matched by its runtime class name, so jobname must be the exact type
                // name. An NPC with no job engine or no current job loses its lock.
                if (job == null || job.GetType().Name != jobname)
                {
                    m_mapLocks.Remove(id);
                }
            }
        }
    }
}
