/*
 * Maps a relation kind from XML. It holds male, female and younger forms of address, age limits,
 * generation and opposite-sex settings, a rule on how many may hold the relation, and lists of
 * relations it bans or fits. GetRelationName picks what one NPC is called in this relation.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    // 关系定义 Settings/Npc/Relation
    public class NpcRelationDef
    {
        public enum em_RelationSingleType
        {
            None = 0,
            Only,       // 只能有一个
            SexOnly,    // 每种性别各一个
        }

        [XmlIgnore] public bool _Init;
        [XmlAttribute] public string Parent;
        [XmlAttribute] public string Name;

        public string DisplayName;
        public string MaleName;
        public string FemaleName;
        public string YoungMaleName;        // 对方比自己年轻时的称呼
        public string YoungFemaleName;
        public g_emRelationLevel Level;

        public float AgeMin = float.MinValue;
        public float AgeOffsetMin = float.MinValue;
        public float AgeOffsetMax = float.MinValue;
        public int AutoGentrate = int.MinValue;
        public int OppositeSex = int.MinValue;
        public em_RelationSingleType SingleType;
        [XmlArrayItem("li")] public List<string> BanRelation;
        [XmlArrayItem("li")] public List<string> FitRelation;

        public string GetRelationName(Npc me, Npc him)
        {
            // The other NPC counts as young when the same age or younger, so ties use the young
            // forms.
            return GetRelationName(me, him.Sex, him.Age <= me.Age);
        }

        public string GetRelationName(Npc me, g_emNpcSex sex, bool young)
        {
            string name = null;
            // Only Female selects the female names; any other sex uses the male ones.
            if (sex == g_emNpcSex.Female)
                name = young && !string.IsNullOrEmpty(YoungFemaleName) ? YoungFemaleName : FemaleName;
            else
                name = young && !string.IsNullOrEmpty(YoungMaleName) ? YoungMaleName : MaleName;
            // Fallback chain: a young female with no YoungFemaleName gets FemaleName. If that is
            // empty she gets DisplayName, and failing that the Name key.
            if (string.IsNullOrEmpty(name))
                name = string.IsNullOrEmpty(DisplayName) ? Name : DisplayName;
            return name;
        }

        /// <summary>
        /// _Base sets AgeMin 0, age offsets from -1000 to 1000, and AutoGentrate and OppositeSex
        /// both 0.
        /// </summary>
        public static NpcRelationDef _Base = new NpcRelationDef
        {
            _Init = true,
            AgeMin = 0,
            AgeOffsetMin = -1000,
            AgeOffsetMax = 1000,
            AutoGentrate = 0,
            OppositeSex = 0,
        };
    }
}
