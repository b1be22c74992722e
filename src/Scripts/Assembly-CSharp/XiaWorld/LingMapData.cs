/*
 * Simulates spiritual energy on the ground as a sparse per-cell layer in a GridManagerEx. Each
 * cell holds an amount (Ling) and the summed strength of the sources covering it (Source).
 * AddLingSource and RemoveLingSource add and take back source strength under a returned id. Step,
 * once per elapsed second, refills cells toward ten times their source, passes a tenth of any
 * amount above 1 to the four neighbours, decays everything, and drops empty cells. Only the
 * amounts are saved: OnSerializing copies them into m_mapSave, and after loading, Init copies them
 * back into the layer, so sources must be registered again.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 地上的灵气：每格的灵气值，灵脉（源）不断补充，灵气向四周慢慢散开并衰减
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LingMapData
    {
        /// <summary>
        /// Source is the sum of every registered source on this cell, so overlapping sources add
        /// up.
        /// </summary>
        public class LQData
        {
            public float Ling;
            public float Source;
        }

        /// <summary>
        /// Keeps its own copy of the keys and the value, so removal subtracts exactly what
        /// AddLingSource added.
        /// </summary>
        private class LingSource
        {
            public List<int> Keys;
            public float Value;
        }

        public GridManagerEx<LQData> GDM { get; private set; }

        /// <summary>
        /// Only filled around saving and loading. On save it holds the positive amounts, and on
        /// load it holds them until Init copies them into GDM.
        /// </summary>
        [JsonProperty]
        private Dictionary<int, float> m_mapSave;

        private Dictionary<int, LingSource> m_mapSources = new Dictionary<int, LingSource>();
        /// <summary>
        /// Ids start at 1 and only increase, so each source gets a distinct id during this object's
        /// life.
        /// </summary>
        private int m_nSourceID = 1;
        private float m_fStepTime;
        private Map map;

        public LingMapData()
        {
            GDM = new GridManagerEx<LQData>();
        }

        public void Init(Map m)
        {
            map = m;
            if (m_mapSave != null)
            {
                // Loaded keys are written back without checking them against the current map size.
                foreach (var v in m_mapSave)
                {
                    GetData(v.Key).Ling = v.Value;
                }
                m_mapSave = null;
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Cells with no amount are not saved, and neither is Source, since sources are rebuilt
            // from their owners.
            m_mapSave = new Dictionary<int, float>();
            foreach (int k in GDM.GetExistDataKeys())
            {
                LQData d = GDM.GetGridData(k);
                if (d.Ling > 0)
                {
                    m_mapSave[k] = d.Ling;
                }
            }
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext context)
        {
            m_mapSave = null;
        }

        /// <summary>
        /// Creates an empty entry on demand. Read-only callers such as GetLing use GDM directly, so
        /// that reading never adds entries.
        /// </summary>
        private LQData GetData(int key)
        {
            LQData d = GDM.GetGridData(key);
            if (d == null)
            {
                d = new LQData();
                GDM.SetGridData(key, d);
            }
            return d;
        }

        public float GetLing(int key)
        {
            LQData d = GDM.GetGridData(key);
            return d != null ? d.Ling : 0;
        }

        public void AddLing(int key, float v)
        {
            if (!GridMgr.Inst.KeyVaild(key) || v == 0)
            {
                return;
            }
            LQData d = GetData(key);
            // The amount never goes below 0. For example, Ling 3 with v = -5 becomes 0, and the
            // entry is dropped if the cell also has no source.
            d.Ling = Mathf.Max(0, d.Ling + v);
            if (d.Ling == 0 && d.Source == 0)
            {
                GDM.RemoveGridData(key);
            }
        }

        public List<int> GetAllLing()
        {
            List<int> rs = new List<int>();
            foreach (int k in GDM.GetExistDataKeys())
            {
                if (GDM.GetGridData(k).Ling > 0)
                {
                    rs.Add(k);
                }
            }
            return rs;
        }

        public int AddLingSource(List<int> keys, float value)
        {
            // The caller must keep this id to remove the source later.
            int id = m_nSourceID++;
            m_mapSources[id] = new LingSource() { Keys = new List<int>(keys), Value = value };
            foreach (int k in keys)
            {
                // Invalid keys still stay in the stored list; RemoveLingSource simply finds no
                // entry for them.
                if (GridMgr.Inst.KeyVaild(k))
                {
                    GetData(k).Source += value;
                }
            }
            return id;
        }

        public void RemoveLingSource(int id)
        {
            LingSource s;
            if (!m_mapSources.TryGetValue(id, out s))
            {
                return;
            }
            m_mapSources.Remove(id);
            foreach (int k in s.Keys)
            {
                LQData d = GDM.GetGridData(k);
                if (d != null)
                {
                    // Floored at 0. The cell's amount is left to decay in Step, which drops the
                    // entry once it falls below 0.01 with no source.
                    d.Source = Mathf.Max(0, d.Source - s.Value);
                }
            }
        }

        /// <summary>
        /// 每秒：灵脉补充到上限（源值的十倍），多于 1 的灵气有一成分给四邻，再衰减百分之一
        /// </summary>
        public void Step(float dt)
        {
            // Time is banked until a full second has passed, then applied in one step of t
            // seconds.
            m_fStepTime += dt;
            if (m_fStepTime < 1)
            {
                return;
            }
            float t = m_fStepTime;
            m_fStepTime = 0;
            // Energy passed to neighbours is gathered here and added only after every cell has
            // been processed. Each cell therefore gives from its amount before this step's inflow,
            // and the visiting order does not change the result.
            Dictionary<int, float> add = new Dictionary<int, float>();
            // The key list is a copy, so removing entries inside the loop is allowed.
            foreach (int k in GDM.GetExistDataKeys())
            {
                LQData d = GDM.GetGridData(k);
                if (d.Source > 0 && d.Ling < d.Source * 10)
                {
                    // Refill is Source per second, capped at ten times Source. For example, Source
                    // 2, Ling 15 and t 1 gives 17; a later step stops at 20.
                    d.Ling = Mathf.Min(d.Source * 10, d.Ling + d.Source * t);
                }
                if (d.Ling > 1)
                {
                    // The tenth given away is scaled by t but never by more than 1. For example,
                    // Ling 20 gives 2, which is 0.5 to each of four neighbours or about 0.67 to
                    // each of three on an edge.
                    float give = d.Ling * 0.1f * Mathf.Min(1, t);
                    List<int> ns = GridMgr.Inst.GetNeighbor(k);
                    d.Ling -= give;
                    foreach (int n in ns)
                    {
                        float o;
                        add.TryGetValue(n, out o);
                        add[n] = o + give / ns.Count;
                    }
                }
                // Decay is 1% per second, compounded over t.
                d.Ling *= Mathf.Pow(0.99f, t);
                if (d.Ling < 0.01f && d.Source == 0)
                {
                    GDM.RemoveGridData(k);
                }
            }
            foreach (var v in add)
            {
                // Neighbours that had no entry, including ones just removed above, get a new one.
                // Inflow added here skips this step's decay.
                GetData(v.Key).Ling += v.Value;
            }
        }
    }
}
