/*
 * Loads property definitions from the Settings/Property XML through ModsMgr into a name-keyed map,
 * and computes property values for an Npc from those definitions. Init has to run first because it
 * sets Instance, fills the map and builds the list of names that can be picked at random. GetDef
 * fills in the unset fields of a definition on first use, from its Parent chain or from the _Base
 * defaults. GetProperty starts from a base value and multiplies it by factors for five-base stats,
 * body functions, skills, other properties, mood, practice stage and luck. It then applies flat
 * and percent bonuses and clamps the result. The description methods rebuild parts of the same
 * formula as display text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    /// <summary>
    /// One level-indexed, weighted modifier, taken either from the linear Base and Addion
    /// attributes or from a comma-separated list in the element text.
    /// </summary>
    public class PropertyDataBase
    {
        [XmlAttribute]
        public float Base;
        [XmlAttribute]
        public float Addion;
        [XmlAttribute]
        public float Weight = 1.0f;

        [XmlText]
        public string ValueTxt;


        [XmlIgnore]
        float[] Values;

        /// <summary>
        /// Linear case: Base 1, Addion 0.5, Weight 2, level 3 gives (1 + 1.5) * 2 = 5. List case:
        /// the list "1,2,4" at level 5 falls back to the last entry, giving 4 * Weight. A negative
        /// level indexes out of range.
        /// </summary>
        public float GetValue(int level)
        {
            if (string.IsNullOrEmpty(ValueTxt))
            {
                return (Base + level * Addion) * Weight;
            }
            else
            {
                // The list is parsed once and cached, so later edits to ValueTxt are not seen;
                // float.Parse uses the current culture and throws on a bad entry.
                if (Values == null)
                {
                    var sp = ValueTxt.Split(',');
                    Values = new float[sp.Length];
                    for (int i = 0; i < sp.Length; i++)
                    {
                        Values[i] = float.Parse(sp[i]);
                    }
                }

                if (level >= Values.Length)
                {
                    return Values[Values.Length - 1] * Weight;
                }
                return Values[level] * Weight;
            }
        }
    }

    public class PropertySkillData : PropertyDataBase
    {
        [XmlAttribute]
        public g_emNpcSkillType Name;

    }
    public class PropertyFiveBaseData : PropertyDataBase
    {
        [XmlAttribute]
        public g_emNpcBasePropertyType Name;
    }
    public class PropertyFunctionData : PropertyDataBase
    {
        [XmlAttribute]
        public g_emNpcBasePropertyType Name;
    }

    public class PropertyPropertyData : PropertyDataBase
    {
        [XmlAttribute]
        public string Name;
    }


    public class PropertyDef
    {
        /// <summary>
        /// This is the root default for any definition without a Parent; its _Init is already true,
        /// so GetDef never tries to inherit into it.
        /// </summary>
        public static PropertyDef _Base = new PropertyDef()
        {
            _Init = true,
            GenerateRandom = 0,
            DisplayValue = "{0}",
            ShowInUI = 0,
            AddValue = 0f,
            LuckWeight = 0f,
            MinValue = -100000f,
            MaxValue = 100000f,
        };

        [XmlIgnore]
        public bool _Init;
        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        public string DisplayName;
        /// <summary>
        /// Composite format string that receives the numeric value as {0}.
        /// </summary>
        public string DisplayValue;
        public string Desc;

        // 基础属性
        public float BaseValue;
        /// <summary>
        /// When this is non-empty, the base value is read from the Npc's base property of this name
        /// and BaseValue is ignored.
        /// </summary>
        public string BaseValueS;

        // 受技能影响
        [XmlArrayItem("li")]
        public List<PropertySkillData> Skills;

        // 受五系影响
        [XmlArrayItem("li")]
        public List<PropertyFiveBaseData> FiveBase;

        // 受身体机能影响
        [XmlArrayItem("li")]
        public List<PropertyFunctionData> Functions;

        // 受属性影响
        [XmlArrayItem("li")]
        public List<PropertyPropertyData> Properties;

        // 受属性影响
        [XmlArrayItem("li")]
        public List<PropertyPropertyData> ParallelProperties;


        // 受心情影响
        public PropertyDataBase MoodWeight;

        // 受境界影响
        public PropertyDataBase PracticeStage;

        /// <summary>
        /// Unlike the other fields, these start at int.MinValue or float.MinValue rather than zero;
        /// MaxValue also starts at float.MinValue.
        /// </summary>
        public int ShowInUI = int.MinValue ;
        public int GenerateRandom = int.MinValue;
        public float AddValue = float.MinValue;

        /// <summary>
        /// 运气权重-1~1
        /// </summary>
        public float LuckWeight = float.MinValue;

        public float MinValue = float.MinValue;
        public float MaxValue = float.MinValue;

    }

    [XmlRoot("Properties")]
    public class PropertyDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Property")]
        public List<PropertyDef> Defs;
    }


    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class PropertyMgr : IManagerModule
    {
        /// <summary>
        /// Set by Init and cleared by Destroy.
        /// </summary>
        public static PropertyMgr Instance { get; private set; }

        public Dictionary<string, PropertyDef> m_mapProperties = new Dictionary<string, PropertyDef>();
        /// <summary>
        /// Holds the names of definitions with GenerateRandom &gt; 0, without duplicates;
        /// RandomProperty picks from it.
        /// </summary>
        List<string> lisRandomlist = new List<string>();

        /// <summary>
        /// Both collections are cleared first, so calling Init again rebuilds them from scratch. A
        /// loaded definition whose Name is already mapped replaces the earlier entry.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            lisRandomlist.Clear();
            m_mapProperties.Clear();
            ModsMgr.Instance.LoadXmlDefs<PropertyDefs>("Settings/Property", delegate (PropertyDefs races, int flag)
            {
                foreach (var item in races.Defs)
                {
                    if (m_mapProperties.ContainsKey(item.Name))
                    {
                        m_mapProperties[item.Name] = item;
                    }
                    else
                    {
                        m_mapProperties.Add(item.Name, item);
                    }

                    // Names are only ever added here, so a name stays in the list once any loaded
                    // definition with it had GenerateRandom > 0.
                    if (item.GenerateRandom > 0 && !lisRandomlist.Contains(item.Name))
                    {
                        lisRandomlist.Add(item.Name);
                    }
                }
            });

            // Language text is applied only after every definition is in the map.
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Property", m_mapProperties);
            KLog.Log(KLogLevel.None, "Load Properties Count:" + m_mapProperties.Count);
        }



        /// <summary>
        /// Asserts that the name exists, then on first access inherits from the Parent, which is
        /// resolved recursively by GetDef, or from _Base. For example, if A has Parent B and B has
        /// no Parent, GetDef(A) first makes B inherit from _Base and then makes A inherit from B.
        /// </summary>
        public PropertyDef GetDef(string name)
        {
            GException.G_Assert(m_mapProperties.ContainsKey(name), name);
            var pd = m_mapProperties[name];
            if (!pd._Init)
            {
                var pdef = PropertyDef._Base;

                if (!string.IsNullOrEmpty(pd.Parent))
                {
                    pdef = GetDef(pd.Parent);
                }

                pd = GameUlt.InheritClass(pd, pdef);

                pd._Init = true;
            }
            return pd;
        }

        /// <summary>
        /// The heading is added only once, before the first body function, unless notitile is set.
        /// Any function at or below 0.99 is shown in red with a minus sign. The mood and stage
        /// lines show only Weight as a percentage, so a Weight of 0.5 shows as "50%".
        /// </summary>
        public string GetPropertyEffectDesc(string name, Npc npc,bool notitile=false)
        {
            var desc = string.Empty;

            var def = GetDef(name);

            if (def.Functions != null)
            {
                for (int i = 0; i < def.Functions.Count; i++)
                {
                    if (!notitile && desc == string.Empty)
                    {
                        desc = TFMgr.Get("\n[color=#9e6404]受以下状态影响:[/color]");
                    }
                    var func = def.Functions[i];
                    float val = npc.PropertyMgr.GetBodyFunction(func.Name);
                    if (val <=0.99f)
                    {
                        desc += string.Format("\n <font color='#FF0000'>-{0}</font>", GameDefine.GetBasePropertyName(func.Name));
                    }
                    else
                    {
                        desc += string.Format("\n {0}", GameDefine.GetBasePropertyName(func.Name));
                    }
                }
            }

            if (def.MoodWeight != null)
            {
                var moodw = def.MoodWeight;
                desc += string.Format(TFMgr.Get("\n情绪影响:\n {0:N0}%") ,moodw.Weight * 100);
            }

            if(def.PracticeStage != null)
            {
                var stage = def.PracticeStage;
                desc += string.Format(TFMgr.Get("\n境界影响:\n {0:N0}%") ,stage.Weight *100);
            }

            return desc;
        }

        /// <summary>
        /// Returns text in the form "sign value name". When addp is given for a name ending in
        /// AddP, the percentage itself is shown. Otherwise any percent or base extras are turned
        /// into the absolute change they cause.
        /// </summary>
        public string GetPropertyAddtionDesc(string name, Npc npc,float addv =0f, float addp = 0, float baddv = 0, float baddp =0)
        {
            var def = GetDef(name);

            if (addp != 0 && name.EndsWith("AddP"))
            {
                return string.Format("{2}{1}  {0}", string.IsNullOrEmpty(def.DisplayName) ? def.Name : def.DisplayName,
                  string.Format(def.DisplayValue, addp), addp >= 0 ? "+" : string.Empty);
            }

            // 可变的加成明细 需要额外处理
            if (addp != 0 || baddv !=0 || baddp !=0)
            {
                // 基础值
                float basev = 0f;
                if (!string.IsNullOrEmpty(def.BaseValueS))
                {
                    basev = npc.PropertyMgr.GetBaseProperty(def.BaseValueS);
                }
                else
                {
                    basev = def.BaseValue;
                }


                PropertyExData extraAdd = npc.PropertyMgr.GetGetPropertyData(name);

                if (extraAdd == null)
                {
                    // With no extra data, the change is the base times the percentage: basev 10,
                    // baddv 0, baddp 0 and addp 0.2 add 2 to addv.
                    addv += (basev + baddv) * (1f+baddp) *  addp;
                }
                else
                {
                    // lastv is the value with the Npc's current extras only; addv becomes the new
                    // value minus lastv, following the same shape as the final expression in
                    // GetProperty.
                    float lastv = ((basev + extraAdd.basev) * (1 + extraAdd.basep) + extraAdd.addv) * (1 + extraAdd.addp);
                    addv = ((basev + baddv + extraAdd.basev) * (1 + baddp+ extraAdd.basep) + extraAdd.addv + addv) * (1 + extraAdd.addp + addp) - lastv;
                }
            }

            return string.Format("{2}{1}  {0}", string.IsNullOrEmpty(def.DisplayName) ? def.Name : def.DisplayName,
                  string.Format(def.DisplayValue,addv), addv>=0? "+" :string.Empty);
        }

        /// <summary>
        /// Returns 0 when the Npc or its PropertyMgr is null.
        /// </summary>
        public float GetProperty(string name, Npc npc, float addv=0f,float addp=0f, float basev = 0f, float basep =0f)
        {
            if (npc == null)
            {
                return 0;
            }

            var pm = npc.PropertyMgr;
            if (pm == null)
            {
                return 0;
            }
            var def = GetDef(name);

            float basedata = 0;
            if (!string.IsNullOrEmpty(def.BaseValueS))
            {
                basedata = pm.GetBaseProperty(def.BaseValueS);
            }
            else
            {
                basedata = def.BaseValue;
            }

            // Each modifier group below starts its own factor at 1 and multiplies it into this
            // running weight.
            float lastweight = 1.0f;

            // 受五系影响
            if (def.FiveBase != null)
            {
                float inllw = 1.0f;
                for (int i = 0; i < def.FiveBase.Count; i++)
                {
                    var fb = def.FiveBase[i];
                    float leng = pm.BaseData.GetValue(fb.Name);
                    // Each entry adds GetValue(level) - Weight, so an entry whose value equals its
                    // Weight leaves the factor unchanged. With Weight 1 and a value of 1.3, the
                    // factor rises by 0.3.
                    inllw += fb.GetValue((int)leng);
                    inllw -= fb.Weight;
                }
                lastweight *= inllw;
            }

            // 受身体机能影响
            if (def.Functions != null)
            {
                float inllw = 1.0f;
                for (int i = 0; i < def.Functions.Count; i++)
                {
                    var fc = def.Functions[i];
                    float val = pm.GetBodyFunction(fc.Name);
                    if (fc.Name == g_emNpcBasePropertyType.Pain)
                    {
                        // Pain is scaled down by the Npc's PainTolerance property before it is
                        // weighted.
                        val /= pm.GetProperty("PainTolerance");
                    }
                    // Together with the next line this adds Weight * (val - 1), so a function at 1
                    // has no effect. A value of 0.5 with Weight 0.4 lowers the factor by 0.2.
                    inllw += val * fc.Weight;
                    inllw -= fc.Weight;
                }
                lastweight *= inllw;
            }

            if (def.Skills != null)
            {
                float inllw = 1.0f;
                for (int i = 0; i < def.Skills.Count; i++)
                {
                    var sd = def.Skills[i];
                    int skilllevel = pm.SkillData.GetSkillLevel(sd.Name);
                    inllw += sd.GetValue(skilllevel);
                    inllw -= sd.Weight;
                }
                lastweight *= inllw;
            }

            if (def.Properties != null)
            {
                float inllw = 1f;

                for (int i = 0; i < def.Properties.Count; i++)
                {
                    var pd = def.Properties[i];

                    // Uses the same Weight * (value - 1) rule as body functions, applied to
                    // another property's value.
                    inllw += pm.GetProperty(pd.Name) * pd.Weight;
                    inllw -= pd.Weight;
                }
                lastweight *= inllw;
            }

            if (def.ParallelProperties != null)
            {
                for (int i = 0; i < def.ParallelProperties.Count; i++)
                {
                    var pd = def.ParallelProperties[i];
                    // Parallel properties multiply straight into the weight, so a property value
                    // of 0 makes the whole weight 0.
                    lastweight *= pm.GetProperty(pd.Name) * pd.Weight;
                }
            }

            if (def.MoodWeight != null)
            {
                var moodw = def.MoodWeight;
                // The mood value is truncated to an int and used as the level passed to GetValue.
                lastweight *= moodw.GetValue((int)npc.PropertyMgr.MoodData.RealMoodValue);
            }

            if (def.PracticeStage != null)
            {
                var stage = def.PracticeStage;
                lastweight *= stage.GetValue(npc.PropertyMgr.Practice.LogicStage);
            }

            if (def.LuckWeight != 0)
            {
                // Luck scales the weight down by |LuckWeight| and adds luck / 10 * LuckWeight. A
                // weight of 1 with LuckWeight 0.2 and luck 5 gives 0.8 + 0.1 = 0.9.
                lastweight *= 1 - Mathf.Abs(def.LuckWeight);
                lastweight +=  (pm.BaseData.GetValue(g_emNpcBasePropertyType.Luck) / 10.0f * def.LuckWeight);
            }

            // Base 10, weight 1.2, AddValue 0, basep 0, basev 0, addp 0.5 and addv 1 give 12 * 1.5
            // + 1 = 19, which is then clamped to MinValue and MaxValue.
            return Mathf.Clamp(((basedata * lastweight + def.AddValue) * (1 + basep) + basev) * (1 + addp) +addv, def.MinValue, def.MaxValue);
        }

        /// <summary>
        /// Seed 0 uses World.RandomRange directly. A nonzero seed builds a System.Random and
        /// discards some values first; World.RandomRange is called again on every loop check, so
        /// one seed can give different picks. The list needs at least one entry, because index 0 of
        /// an empty list throws.
        /// </summary>
        public string RandomProperty(int seed =0)
        {
            if (seed != 0)
            {
                System.Random rd = new System.Random(seed);
                for (int i=0;i<World.RandomRange(0,3);i++)
                {
                    rd.Next();
                }
                return lisRandomlist[rd.Next(0, lisRandomlist.Count)];
            }
            return lisRandomlist[World.RandomRange(0, lisRandomlist.Count)];
        }

        /// <summary>
        /// 调试 查看所有属性数据
        /// </summary>
        public string GetNpcPropertyDebug(Npc npc)
        {
            NpcPropertyMgr pm = npc.PropertyMgr;
            var des = string.Empty;
            foreach (var item in m_mapProperties)
            {
                var val = pm.GetProperty(item.Key);

                des += string.Format("{0}:{1}\n", item.Key, val);
            }
            return des;
        }
        /// <summary>
        /// Only Instance is cleared; the map and the random list keep their contents until the next
        /// Init.
        /// </summary>
        public override void Destroy()
        {
            Instance = null;
        }

    }
}
