/*
 * Describes one magic read from XML, plus a Magics/List/Magic root class for loading a list of
 * them. Most numeric fields start at float.MinValue or int.MinValue, while the static _Base
 * instance holds zeros and a MaxArea of 99999. CheckTarget turns the '|'-separated SelectTarget
 * text into combined g_emMagicTarget flags on first use and then tests them.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using XLua;
using XiaWorld;
using System.Xml;
using UnityEngine;


namespace XiaWorld
{
    public class MagicDef
    {
        public enum MagicType
        {
            None,
            /// <summary>
            /// None takes the implicit value 0.
            /// </summary>
            Class = 1,
        }

        [XmlIgnore] public bool _Init;

        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;
        [XmlAttribute] public MagicType Type;
        public string DisplayName;
        public string Desc;
        public string Icon;
        public string Ani;
        [XmlArray][XmlArrayItem("li")] public List<ItemCostData> ItemCost;
        public string sParam1;
        public string sParam2;
        public string sParam3;
        public float CostLing = float.MinValue;
        public float CostAge = float.MinValue;
        public float CostGong = float.MinValue;
        public float Param1 = float.MinValue;
        public float Param2 = float.MinValue;
        public float Param3 = float.MinValue;
        public float Param4 = float.MinValue;
        public float Param5 = float.MinValue;
        public float Penalty = float.MinValue;
        public string TargetMood;
        public string CastFavour;
        public string ClassName;
        public string TargetAni;
        public string TargetDesc;
        public g_emMagicKind Kind;
        public string CMD;
        public g_emIndividualCommandType SelectType;
        public g_emNpcSpecailFlag CheckFlag;
        public g_emNpcSpecailFlag EnableFlag;

        public float ScoreBase = float.MinValue;
        public float ScoreGood = float.MinValue;
        public float ScoreBad = float.MinValue;

        public int MaxArea = int.MinValue;

        public g_emSelectMode SelectMode;
        public string SelectTarget;
        /// <summary>
        /// Holds the flags parsed from SelectTarget and is left out of the XML.
        /// </summary>
        [XmlIgnore] private g_emMagicTarget m_target;


        /// <summary>
        /// Parsing runs only while m_target is still zero, so text that combines to zero is parsed
        /// again on every call. Asking about None returns true only when no target flags are set.
        /// Any other value returns true when it shares at least one bit with the parsed set, so a
        /// set of two flags matches either flag on its own.
        /// </summary>
        public bool CheckTarget(g_emMagicTarget t)
        {
            if (!string.IsNullOrEmpty(SelectTarget) && m_target == 0)
            {
                m_target = g_emMagicTarget.None;
                string[] ss = SelectTarget.Split('|');
                for (int i = 0; i < ss.Length; i++)
                {
                    m_target |= GameUlt.String2Enum<g_emMagicTarget>(ss[i]);
                }
            }

            if (t == g_emMagicTarget.None)
            {
                return m_target == g_emMagicTarget.None;
            }
            else
            {
                return (m_target & t) > 0;
            }
        }

        public static MagicDef _Base = new MagicDef { Penalty = 0, CostGong = 0, Param1 = 0, Param2 = 0, Param3 = 0, Param4 = 0, Param5 = 0, CostLing = 0, CostAge = 0, ScoreBase = 0, ScoreGood = 0, ScoreBad = 0, MaxArea = 99999 };
    }

    [XmlRoot("Magics")]
    public class MagicDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Magic")]
        public List<MagicDef> Magics = new List<MagicDef>();
    }
}
