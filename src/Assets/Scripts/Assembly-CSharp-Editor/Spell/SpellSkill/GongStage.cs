/*
 * XML-mapped stage data: a GongStage carries Name and Level attributes and a Necks element whose
 * Neck children become GongStageNeck entries. Each neck lists item costs, resource kind and amount
 * pairs, damages and the values it adds. XmlSerializer fills XmlAttribute fields from attributes
 * and other public fields from child elements, and a field missing from the XML keeps its
 * initializer value or type default.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace XiaWorld
{

    public class GongStageNeck
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public float Location;
        [XmlAttribute] public g_emGongBottleNeckType Kind;
        public string DisplayName;
        public string Desc;
        public float ExploreValue;
        public float NeckCountdown = 0f;
        public int Value = 100;
        /// <summary>
        /// These two are stored as strings rather than numbers and default to "1" and "0" when the
        /// element is absent.
        /// </summary>
        public string SuccessChange = "1";
        public string FailedChangeAdd = "0";
        public string Story = "sys_brokenneck";
        [XmlArray("ItemCost"), XmlArrayItem("Item")] public List<ItemCostData> ItemCost;

        public class BottleNeckCost
        {
            [XmlAttribute] public g_emPracticeResourceType kind;
            [XmlAttribute] public float value;
        }

        [XmlArray("ResourceCost"), XmlArrayItem("Resource")]
        public List<BottleNeckCost> ResourceCost;

        [XmlArray("Damages"), XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Damages;

        public float ThunderValue = 100f;
        public float CostTime = 10f; //消耗时间

        public float AddMaxAge;
        public float AddLingMax;
        public float AddLingAbsorbSpeed;
        public int AddEsotericaMax;
        public string AddModifier;
        public string FailModifier;
        /// <summary>
        /// The element name is matched exactly as spelled, so the XML must use Esoterocas.
        /// </summary>
        [XmlArray("Esoterocas"), XmlArrayItem("li")]
        public List<string> Esoterocas;
    }

    public class GongStage
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public int Level;
        public string DisplayName;
        public string Desc;
        public int Value;
        [XmlArray("Necks"), XmlArrayItem("Neck")] public List<GongStageNeck> Necks;
    }
}
