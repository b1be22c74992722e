/*
 * Keeps per-cell map fields on a grid. MapEffectSourceData is a point source whose value holds
 * within failr cells and then shrinks by the factor failing for each further cell, out to radius
 * r. EffectMapData puts a reference to a source into every cell the source reaches, keeps per-cell
 * base values and flat and percentage modifiers for each kind, and combines them when queried.
 * ElementMapData counts five element kinds per cell and reports which ones are present as a
 * bitmask.
 */
using System.Collections.Generic;
using System.Linq;
using XiaWorld;
using XiaWorld.SaveLoad;
using XLua;

namespace XiaWorld
{
public class MapEffectSourceData
    {
        public int key;
        public g_emMapEffectKind kind;
        public float value;
        /// <summary>
        /// Factor applied for each cell of distance beyond failr; values below 1 make the effect
        /// fade.
        /// </summary>
        public float failing;
        /// <summary>
        /// Outer radius in cells; GetValue returns 0 for targets farther away than this.
        /// </summary>
        public int r = 0;
        /// <summary>
        /// Ring radius of the last cell the stamping walk in AddEffectSource evaluated.
        /// </summary>
        public int realR = 0;
        public int failr = 1;
        /// <summary>
        /// Range tests use squared distances, so only the falloff needs a square root. Example:
        /// value 10, failing 0.5, failr 2, target 4 cells away: 16 ≥ 4, so the result is 10 ×
        /// 0.5^(4−2) = 2.5. A target 1 cell away gets 10.
        /// </summary>
        public float GetValue(int tkey)
        {
            int d = GridMgr.Inst.sqrDistance(key, tkey);
            if (d > r * r)
                return 0;
            if (d >= failr * failr)
                return value * UnityEngine.Mathf.Pow(failing, UnityEngine.Mathf.Sqrt(d) - failr);
            return value;
        }
    }
    public class EffectMapData
    {
        /// <summary>
        /// Effect state of one cell for one kind. Sources are shared references, so the same source
        /// object sits in many cells.
        /// </summary>
        public class MapEffectData
        {
            public float basevalue;
            public float addv;
            public float addp;
            public float creattime;
            public List<MapEffectSourceData> effectsource = new List<MapEffectSourceData>();
            /// <summary>
            /// A bvalue of 0 means the cell's basevalue is used, so an explicit zero cannot be
            /// passed. With checkroom, only sources whose own cell is in the same Room area as tkey
            /// are added. The sum is scaled by 1 + addp and shifted by addv. With checktime, the
            /// result ramps from 0 to full over 3000 seconds after creattime, since Lerp clamps;
            /// 1500 seconds in, it is halved.
            /// </summary>
            public float GetValue(int tkey, float bvalue = 0, bool checkroom = true, bool checktime = false)
            {
                if (bvalue == 0)
                    bvalue = basevalue;
                AreaBase area = null;
                if (checkroom)
                    area = AreaMgr.Instance.CheckArea(tkey, "Room");

                for (int j = 0; j < effectsource.Count; j++)
                {
                    if (effectsource[j] == null)
                        continue;
                    if (!checkroom || AreaMgr.Instance.CheckArea(effectsource[j].key, "Room") == area)
                    {
                        bvalue += effectsource[j].GetValue(tkey);
                    }
                }
                if (!checktime)
                    return (bvalue * (1.0f + addp)) + addv;
                else
                    return ((bvalue * (1.0f + addp)) + addv) * UnityEngine.Mathf.Lerp(0, 1, (World.Instance.TolSecond - creattime) / 3000f);
            }
            /// <summary>
            /// Takes the strongest single source in the same room instead of summing, with the base
            /// value as the floor, and then applies the modifiers. Room matching is always on here.
            /// </summary>
            public float GetMaxValue(int tkey, float bvalue = 0)
            {
                if (bvalue == 0)
                    bvalue = basevalue;
                AreaBase area = AreaMgr.Instance.CheckArea(tkey, "Room");
                for (int j = 0; j < effectsource.Count; j++)
                {
                    AreaBase area2 = AreaMgr.Instance.CheckArea(effectsource[j].key, "Room");
                    if (area2 == area)
                    {
                        bvalue = UnityEngine.Mathf.Max(effectsource[j].GetValue(tkey), bvalue);
                    }
                }
                return (bvalue * (1.0f + addp)) + addv;
            }
        }
        /// <summary>
        /// For each cell, maps the kind's int value to its data. Cells and kinds are created on
        /// first write.
        /// </summary>
        GridManagerEx<Dictionary<int, MapEffectData>> GMDEffect;

        private Map map => World.Instance.map;

        public EffectMapData(int w, int h)
        {
            GMDEffect = new GridManagerEx<Dictionary<int, MapEffectData>>();
        }

        /// <summary>
        /// Returns null without stamping if value is zero or maxR is not positive. The walk around
        /// key (DoAroundKey with 50) turns each visit index into a ring radius. The callback
        /// returns false for a ring past maxR, or when the decayed value's magnitude is under 0.5;
        /// otherwise it adds the shared source to that cell and returns true. The walk only decides
        /// which cells hold the source; GetValue computes the exact falloff at query time.
        /// </summary>
        public MapEffectSourceData AddEffectSource(int key, g_emMapEffectKind kind, float value, float failing, int failr = 1, int maxR = 9999, float createtime = 0)
        {
            if (value == 0 || maxR <= 0)
                return null;
            var soruce = new MapEffectSourceData
            {
                value = value,
                key = key,
                kind = kind,
                failing = failing,
                r = maxR,
                failr = failr,
            };
            int r = 0;
            GridMgr.Inst.DoAroundKey(key, 50, (i, node) =>
                    {
                        // Turns index i into a ring: indices 0 to 8 give r 1, 9 to 24 give r 2,
                        // and 25 to 48 give r 3. The extra 0.1 pushes exact integers up before
                        // Ceil.
                        float a = (UnityEngine.Mathf.Sqrt(i) - 1) / 2f;
                        if (a < 0) a = 0.1f;
                        else if (a % 1 == 0) a += 0.1f;
                        r = (int)UnityEngine.Mathf.Ceil(a);
                        float v = value;
                        // The exponent r − failr + 1 is one step stronger than in GetValue. With
                        // value 10, failing 0.5, failr 1, ring 1 tests 5, ring 4 tests 0.625, and
                        // ring 5 tests 0.3125, which is rejected. If failing is at or above 1,
                        // only maxR and the walk bound the spread.
                        if (r >= failr)
                        {
                            v = value * UnityEngine.Mathf.Pow(failing, r - failr + 1);
                        }
                        if (r > maxR || (value > 0 && v < 0.5f) || (value < 0 && v > -0.5f))
                            return false;
                        AddEffectSource(node, soruce, createtime);
                        return true;
                    }
            );
            // Stores the last ring radius the walk reached.
            soruce.realR = r;
            return soruce;
        }
        /// <summary>
        /// Repeats the same walk and cutoff using the parameters stored on the source, so it visits
        /// the cells stamped at creation and removes the reference from each. This only works if
        /// value, failing, failr and r have not changed since the source was added.
        /// </summary>
        public void RemoveEffectSource(MapEffectSourceData source)
        {
            var key = source.key;
            var value = source.value;
            var maxR = source.r;
            var failing = source.failing;
            var failr = source.failr;
            GridMgr.Inst.DoAroundKey(key, 50, (i, node) =>
                {
                    int r = 0;
                    float a = (UnityEngine.Mathf.Sqrt(i) - 1) / 2f;
                    if (a < 0) a = 0.1f;
                    else if (a % 1 == 0) a += 0.1f;
                    r = (int)UnityEngine.Mathf.Ceil(a);
                    float v = value;
                    if (r >= failr)
                    {
                        v = value * UnityEngine.Mathf.Pow(failing, r - failr + 1);
                    }

                    if (r > maxR || (value > 0 && v < 0.5f) || (value < 0 && v > -0.5f))
                        return false;
                    RemoveEffectSource(node, source);
                    return true;
                }
            );
        }

        /// <summary>
        /// Overwrites the cell's base value, whereas AddEffectBase accumulates.
        /// </summary>
        public void SetEffectBase(int key, g_emMapEffectKind kind, float value)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                kindm = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, kindm);
            }
            MapEffectData datas;
            if (!kindm.TryGetValue((int)kind, out datas))
            {
                datas = new MapEffectData();
                kindm[(int)kind] = datas;
            }
            datas.basevalue = value;
        }
        void AddEffectSource(int key, MapEffectSourceData source, float createtime = 0)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                kindm = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, kindm);
            }
            MapEffectData datas;
            if (!kindm.TryGetValue((int)source.kind, out datas))
            {
                datas = new MapEffectData();
                kindm[(int)source.kind] = datas;
            }
            // While loading, the cell's creattime is kept. Otherwise every new source resets it
            // for the whole cell and kind, which restarts the checktime ramp.
            if (!WorldMgr.Instance.IsLoading)
                datas.creattime = createtime;
            datas.effectsource.Add(source);
        }
        void RemoveEffectSource(int key, MapEffectSourceData source)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                return;
            }
            MapEffectData datas;
            if (!kindm.TryGetValue((int)source.kind, out datas))
            {
                return;
            }
            // List.Remove drops only the first matching reference and does nothing if there is
            // none.
            datas.effectsource.Remove(source);
        }

        public void AddEffectBase(int key, g_emMapEffectKind kind, float value)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                kindm = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, kindm);
            }
            MapEffectData datas;
            if (!kindm.TryGetValue((int)kind, out datas))
            {
                datas = new MapEffectData();
                kindm[(int)kind] = datas;
            }
            datas.basevalue += value;
        }

        public float GetEffectBase(int key, g_emMapEffectKind kind)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                return 0;
            }
            MapEffectData datas;
            if (!kindm.TryGetValue((int)kind, out datas))
            {
                return 0;
            }
            return datas.basevalue;
        }

        /// <summary>
        /// leave subtracts the same amounts, so an enter and a leave with equal arguments cancel
        /// out. The cell and kind entries are created even when leaving.
        /// </summary>
        public void AddEffect(int key, g_emMapEffectKind kind, float addv = 0, float addp = 0, bool leave = false, float createtime = 0)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                kindm = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, kindm);
            }
            MapEffectData datas;
            if (!kindm.TryGetValue((int)kind, out datas))
            {
                datas = new MapEffectData();
                kindm[(int)kind] = datas;
            }
            if (!leave)
            {
                datas.addv += addv;
                datas.addp += addp;
            }
            else
            {
                datas.addv -= addv;
                datas.addp -= addp;
            }
            if (!WorldMgr.Instance.IsLoading)
                datas.creattime = createtime;
        }

        public MapEffectData GetEffectData(int key, g_emMapEffectKind kind)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                return null;
            }
            MapEffectData data;
            if (!kindm.TryGetValue((int)kind, out data))
            {
                return null;
            }
            return data;
        }

        /// <summary>
        /// Returns bvalue unchanged if the cell or kind has no data. Room filtering is turned off
        /// for Ling, LingAddion and any kind numbered 7 or higher.
        /// </summary>
        public float GetEffect(int key, g_emMapEffectKind kind, float bvalue = 0, bool checktime = false)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                return bvalue;
            }
            MapEffectData data;
            if (!kindm.TryGetValue((int)kind, out data))
            {
                return bvalue;
            }
            if (data == null) return bvalue;
            bool checkroom = true;
            if (kind == g_emMapEffectKind.LingAddion || kind == g_emMapEffectKind.Ling || (int)kind >= 7)
                checkroom = false;
            return data.GetValue(key, bvalue, checkroom, checktime);
        }
        /// <summary>
        /// Like GetEffect but uses GetMaxValue, with room matching always on.
        /// </summary>
        public float GetEffectMax(int key, g_emMapEffectKind kind, float bvalue = 0)
        {
            var kindm = GMDEffect.GetGridData(key, null);
            if (kindm == null)
            {
                return bvalue;
            }
            MapEffectData data;
            if (!kindm.TryGetValue((int)kind, out data))
            {
                return bvalue;
            }
            return data.GetMaxValue(key, bvalue);
        }
    }
    public class ElementMapData
    {
        public class FoulsData
        {
            /// <summary>
            /// Count per element kind, indexed by the kind's value minus one, so kind values run
            /// from 1 to 5.
            /// </summary>
            public int[] Fouls = new int[5];
        }

        GridManagerEx<FoulsData> m_cFouls;

        private Map map => World.Instance.map;

        public ElementMapData(int size)
        {
            m_cFouls = new GridManagerEx<FoulsData>();
        }

        /// <summary>
        /// Counts rather than flags, so several sources of the same element can share a cell, and
        /// the element stays present until every one is removed.
        /// </summary>
        public void SetElement(int key, g_emElementKind kind)
        {
            var five = m_cFouls.GetGridData(key, null);
            if (five == null)
            {
                five = new FoulsData();
                m_cFouls.SetGridData(key, five);
            }
            five.Fouls[(int)kind - 1]++;
        }
        public void RemoveElement(int key, g_emElementKind kind)
        {
            var five = m_cFouls.GetGridData(key, null);
            if (five != null)
            {
                five.Fouls[(int)kind - 1]--;
            }
        }
        /// <summary>
        /// Sets bit i + 1 for each index i with a positive count, so bit k stands for kind value k,
        /// matching CheckElement. Example: positive counts for kinds 1 and 3 give 2 | 8 = 10.
        /// </summary>
        public int GetElement(int key)
        {
            var five = m_cFouls.GetGridData(key, null);
            if (five == null) return 0;
            int value = 0;
            for (int i = 0; i < five.Fouls.Length; i++)
            {
                if (five.Fouls[i] > 0)
                {
                    value |= 1 << (i + 1);
                }
            }
            return value;
        }
        /// <summary>
        /// Tests the bit of the kind's value in a mask built by GetElement.
        /// </summary>
        public bool CheckElement(int value, g_emElementKind kind)
        {
            return (value & (1 << (int)kind)) > 0;
        }
    }
}
