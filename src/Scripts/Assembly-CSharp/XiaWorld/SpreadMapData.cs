/*
 * Tracks fire as a power per cell, stored only for burning cells. Only fire power is saved. The
 * per-cell burn timers are not, so they restart after loading. SetSpread is the single write path
 * and raises a SpreadChange event on every real change. Step, once per elapsed second, ages each
 * fire, puts out fires that have had nothing to burn for 60 seconds or are hit by rain, raises
 * power to at most 3, and may light flammable four-way neighbours.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 火势：每格的火力；火烧向四周能燃的东西，没东西可烧或下雨时熄灭
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SpreadMapData
    {
        [JsonProperty]
        private Dictionary<int, int> m_mapFire = new Dictionary<int, int>();

        private Dictionary<int, float> m_mapBurnTime = new Dictionary<int, float>();
        private float m_fStepTime;
        private Map map;

        public void Init(Map m)
        {
            map = m;
            // The saved dictionary can come back null from loading, so it is recreated here before
            // use.
            if (m_mapFire == null)
            {
                m_mapFire = new Dictionary<int, int>();
            }
        }

        /// <summary>
        /// Only fire is tracked. Any other kind reads 0, and a cell with no fire also reads 0.
        /// </summary>
        public int GetSpreadPower(int key, g_emSpreadKind kind)
        {
            if (kind != g_emSpreadKind.Fire)
            {
                return 0;
            }
            int v;
            m_mapFire.TryGetValue(key, out v);
            return v;
        }

        public void SetSpread(int key, g_emSpreadKind kind, int v)
        {
            if (kind != g_emSpreadKind.Fire || !GridMgr.Inst.KeyVaild(key))
            {
                return;
            }
            int old = GetSpreadPower(key, kind);
            // Setting the same value is a no-op, so no event is raised.
            if (old == v)
            {
                return;
            }
            if (v <= 0)
            {
                // Clearing a fire also drops its burn timer, so a fire lit there later starts
                // timing from zero.
                m_mapFire.Remove(key);
                m_mapBurnTime.Remove(key);
            }
            else
            {
                m_mapFire[key] = v;
            }
            EventMgr.Instance.EventTrigger(g_emEvent.SpreadChange, null, kind, key, Mathf.Max(0, v));
        }

        /// <summary>
        /// v 为 0 时灭火；否则点火（force 时不管有没有能烧的）
        /// </summary>
        public void AddFireAtKey(int key, int v, bool force = false)
        {
            if (v <= 0)
            {
                SetSpread(key, g_emSpreadKind.Fire, 0);
                return;
            }
            if (!force && !CanBurn(key))
            {
                return;
            }
            // An existing stronger fire is never weakened. For example, power 3 with v = 1 stays
            // at 3, and SetSpread then sees no change.
            SetSpread(key, g_emSpreadKind.Fire, Mathf.Max(v, GetSpreadPower(key, g_emSpreadKind.Fire)));
        }

        /// <summary>
        /// The highest flammability among the valid things on the cell that define one; 0 when
        /// there are none.
        /// </summary>
        private float GetFlammability(int key)
        {
            float f = 0;
            List<Thing> ts = map.Things.GetThingsAtGrid(key);
            if (ts != null)
            {
                foreach (Thing t in ts)
                {
                    if (t.IsValid && t.def.Flammability != null)
                    {
                        f = Mathf.Max(f, t.Flammability);
                    }
                }
            }
            return f;
        }

        private bool CanBurn(int key)
        {
            TerrainDef td = map.Terrain.GetTerrain(key);
            // Water terrain never burns, whatever lies on it.
            if (td != null && td.IsWater)
            {
                return false;
            }
            return GetFlammability(key) > 0;
        }

        public void Step(float dt)
        {
            // With no fires the timer does not advance, so the first step after a fire starts
            // waits a full second.
            if (m_mapFire.Count == 0)
            {
                return;
            }
            m_fStepTime += dt;
            if (m_fStepTime < 1)
            {
                return;
            }
            float t = m_fStepTime;
            m_fStepTime = 0;
            bool rain = map.World != null && map.World.Weather != null && map.World.Weather.CurWeather == g_emWeatherKind.Rain;
            // The key list is a copy, because SetSpread and AddFireAtKey change m_mapFire during
            // the loop. Fires lit this step are not in it, so they first spread on the next step.
            List<int> fires = new List<int>(m_mapFire.Keys);
            foreach (int key in fires)
            {
                float f = GetFlammability(key);
                float burn;
                m_mapBurnTime.TryGetValue(key, out burn);
                burn += t;
                m_mapBurnTime[key] = burn;
                //没东西可烧的（灶台上做坏了饭点起的火）烧上一阵才灭，够人赶来扑灭；下雨随时会灭
                if ((f <= 0 && burn > 60) || (rain && World.RandomRate(0.2f * t)))
                {
                    SetSpread(key, g_emSpreadKind.Fire, 0);
                    continue;
                }
                // After 5 seconds a fire gains 1 power per step until it reaches 3. For example, a
                // fire lit at 1 reaches 2 at the first step past 5 seconds, and 3 at the next.
                if (burn > 5 && m_mapFire[key] < 3)
                {
                    SetSpread(key, g_emSpreadKind.Fire, m_mapFire[key] + 1);
                }
                foreach (int n in GridMgr.Inst.GetNeighbor(key))
                {
                    if (m_mapFire.ContainsKey(n))
                    {
                        continue;
                    }
                    float nf = GetFlammability(n);
                    // The rate grows with the neighbour's flammability, elapsed time and this
                    // fire's power. For example, nf 1, t 1 and power 3 give 0.15. AddFireAtKey
                    // also checks for water.
                    if (nf > 0 && World.RandomRate(nf * 0.05f * t * m_mapFire[key]))
                    {
                        AddFireAtKey(n, 1);
                    }
                }
            }
        }
    }
}
