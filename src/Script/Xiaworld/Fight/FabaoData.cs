/*
 * Holds a treasure item's rolled properties, keyed by the int value of g_emFaBaoP, along with the
 * item it was refined from and how many tribulation refinements it has had. Init rolls every entry
 * of the kind's base table with random noise and scales it by a quality factor. GetProperty falls
 * back to that base table for keys that were never rolled. AddGodCount compounds attack power and
 * max ling through SetProperty. Only JsonProperty members are saved, so IsFighting is
 * runtime-only.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    /// <summary>
    /// 物品的法宝数据：法宝属性(g_emFaBaoP -> 值),炼制来源,天劫洗练次数
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FabaoData
    {
        [JsonProperty]
        public Dictionary<int, float> PS = new Dictionary<int, float>();

        [JsonProperty]
        public g_emItemLable Kind;

        [JsonProperty]
        public string OName;

        [JsonProperty]
        private g_emThingType m_eODefType;

        [JsonProperty]
        private string m_sODefName;

        [JsonProperty]
        public int GodCount { get; private set; }

        //法宝正在飞出战斗(由FabaoMgr设置)
        public bool IsFighting { get; set; }

        //炼制前的物品定义
        public ThingDef OitemDef
        {
            get
            {
                if (string.IsNullOrEmpty(m_sODefName))
                {
                    return null;
                }
                // Resolved from the stored type and name on each read rather than held as a
                // reference, so only those two values need saving.
                return ThingMgr.Instance.GetDef(m_eODefType, m_sODefName);
            }
        }

        public void Init(ItemThing item, int rate, ThingDef odef, string ostuff, string oname, g_emItemLable kind, float quality, g_emElementKind element)
        {
            Kind = kind;
            OName = oname;
            // With a null odef, any type and name set earlier are kept.
            if (odef != null)
            {
                m_eODefType = odef.Type;
                m_sODefName = odef.Name;
            }
            // Cleared so a re-initialised treasure keeps no keys from an earlier roll.
            PS.Clear();
            // Negative quality counts as 0. For example, quality 2 and rate 3 give q = 1 + 1 + 0.3
            // = 2.3.
            float q = 1f + Mathf.Max(0f, quality) * 0.5f + rate * 0.1f;
            foreach (var kv in GetBaseTable())
            {
                // Each base value is randomised to between 80% and 120% before quality scaling.
                float v = kv.Value * World.RandomRange(0.8f, 1.2f);
                //攻击间隔越小越好
                v = kv.Key == g_emFaBaoP.AttackRate ? v / q : v * q;
                PS[(int)kv.Key] = v;
            }
        }

        private Dictionary<g_emFaBaoP, float> GetBaseTable()
        {
            return Kind == g_emItemLable.TreasureFabao ? FightDefine.FlyFaBaoBaseP : FightDefine.FightFaBaoBaseP;
        }

        //同类法宝的基础值
        public float GetBaseValue(g_emFaBaoP p)
        {
            float v;
            if (GetBaseTable().TryGetValue(p, out v))
            {
                return v;
            }
            return 0f;
        }

        public float GetProperty(g_emFaBaoP p)
        {
            float v;
            if (PS.TryGetValue((int)p, out v))
            {
                return v;
            }
            // Keys missing from PS read as the base value, or 0 if the base table lacks them too.
            return GetBaseValue(p);
        }

        public void SetProperty(g_emFaBaoP p, float v)
        {
            PS[(int)p] = v;
        }

        //天劫洗练：每次提升威力与灵气容量
        public void AddGodCount(int n)
        {
            if (n <= 0)
            {
                return;
            }
            GodCount += n;
            // Each refinement multiplies by 1.1, so n = 2 gives 1.21 in one step.
            float k = Mathf.Pow(1.1f, n);
            SetProperty(g_emFaBaoP.AttackPower, GetProperty(g_emFaBaoP.AttackPower) * k);
            SetProperty(g_emFaBaoP.MaxLing, GetProperty(g_emFaBaoP.MaxLing) * k);
        }
    }
}
