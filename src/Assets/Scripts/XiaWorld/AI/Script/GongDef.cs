/*
 * Holds one gong definition read from XML, plus a Gongs/List/Gong root class for loading a list of
 * them. The comma-separated base needs are parsed once into a five-slot array, and the stage
 * lookup maps a level onto an index in Stages.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using XLua;
using UnityEngine;
using XiaWorld;
using System.Xml;


namespace XiaWorld
{
    [LuaCallCSharp(GenFlag.No)]
    public class GongDef
    {
        [XmlIgnore] public bool _Init;

        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public string DisplayName;
        public string Desc;
        public string SelectDesc;
        public int Hide = int.MinValue;

        public string FiveBaseNeed;
        [XmlIgnore] private int[] FiveBase;

        public string SkillSetName;
        public g_emElementKind ElementKind;

        [XmlArray][XmlArrayItem("Stage")] public List<GongStage> Stages;
        [XmlArray][XmlArrayItem("li")] public List<string> Skill;

        /// <summary>
        /// Parses FiveBaseNeed on the first call and caches the result, so later edits to
        /// FiveBaseNeed are not seen. An empty value leaves all five slots at zero, and "3,0,2"
        /// gives {3,0,2,0,0}. More than five entries would overrun the array.
        /// </summary>
        public int[] GetFiveBaseNeed()
        {
            if (FiveBase != null) return FiveBase;

            FiveBase = new int[5];
            if (!string.IsNullOrEmpty(FiveBaseNeed))
            {
                string[] ss = FiveBaseNeed.Split(',');
                for (int i = 0; i < ss.Length; i++)
                {
                    FiveBase[i] = int.Parse(ss[i]);
                }
            }
            return FiveBase;
        }

        public bool CheckSkill(string name)
        {
            if (Skill == null) return false;
            return Skill.Contains(name);
        }

        /// <summary>
        /// Returns the index of the last stage whose Level is at most llvl, assuming Levels ascend.
        /// With Levels 0,10,20, llvl 15 gives 1, 25 gives 2 and -5 gives 0. With no stages it
        /// returns -1.
        /// </summary>
        public int GetLogic2Stage(int llvl)
        {
            for (int i = 0; i < Stages.Count; i++)
            {
                if (Stages[i].Level > llvl)
                    return Mathf.Max(0, i - 1);
            }
            return Stages.Count - 1;
        }


        public static GongDef _Base = new GongDef { Hide = 0 };
    }

    [XmlRoot("Gongs")]
    public class GongDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Gong")]
        public List<GongDef> Gongs = new List<GongDef>();
    }
}
