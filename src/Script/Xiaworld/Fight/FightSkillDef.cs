/*
 * Describes one fight skill as read from XML. Name and Parent are attributes, the other fields are
 * child elements, and _Init is kept out of the XML. Numeric fields start at their type's MinValue,
 * so a value left out of the file can be told apart from an explicit zero. The static _Base holds
 * the root default values.
 */
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗技能定义(Settings/Fight/Skill)：未填的值从Parent继承
    /// </summary>
    public class FightSkillDef
    {
        [XmlIgnore]
        public bool _Init;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Parent;
        public int IsTemplate = int.MinValue;

        public string DisplayName;
        public string Desc;
        public string Icon;
        public int ShowInUI = int.MinValue;

        public g_emFightSkillKind Kind;
        public g_emElementKind Element;
        public string SelectType;       //FightDefine.SelectHelpers的键
        public g_emSkillShape Shape;
        public g_emFightSkillTargetTeam TargetCamp;

        public float Value = float.MinValue;        //伤害/回复/增强值
        public float Value2 = float.MinValue;       //持续时间
        public float CD = float.MinValue;
        public float LingCost = float.MinValue;
        public float SingTime = float.MinValue;
        public float Radius = float.MinValue;

        /// <summary>
        /// These are effect ids, and 0 means none. Hit spawns BombEffect only when it is above 0.
        /// </summary>
        public int HitEffect = int.MinValue;
        public int BombEffect = int.MinValue;
        public int MissileEffect = int.MinValue;

        public MissileData Missile;
        public FightSkillEffect Effect;

        /// <summary>
        /// _Base gives every MinValue-initialised field a concrete default. Kind, Element, Shape,
        /// Missile and Effect are left at their type defaults.
        /// </summary>
        public static FightSkillDef _Base = new FightSkillDef()
        {
            _Init = true,
            IsTemplate = 0,
            ShowInUI = 1,
            SelectType = "Target",
            TargetCamp = g_emFightSkillTargetTeam.Enemy,
            Value = 0,
            Value2 = 0,
            CD = 0,
            LingCost = 0,
            SingTime = 0,
            Radius = 0,
            HitEffect = 0,
            BombEffect = 0,
            MissileEffect = 0,
        };

        public string GetIcon()
        {
            return Icon;
        }
    }
}
