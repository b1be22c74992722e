/*
 * Describes biome definitions as XmlSerializer targets. BiomeDefs holds a List of Biome entries,
 * and each BiomeDef nests render layers, weather, needs, disease packs, seasons, plants, specials
 * and animals. Numeric fields start at MinValue, so an element missing from the XML stays
 * recognisable, while the static _Base objects hold concrete values for a few of them. The only
 * behaviour is BiomeRenderLayer.GetParam, which reads free-form child elements by name.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using i32 = System.Int32;

namespace XiaWorld
{
    // 生物群落
    public class BiomeRenderLayer
    {
        public string Texture0;
        public string Texture1;
        public string Texture2;
        public string Texture3;
        /// <summary>
        /// XmlAnyElement gathers every child element that matches no named field, so extra settings
        /// can be read through GetParam without adding fields.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Params = new XmlElement[0];

        /// <summary>
        /// Scans Params in order and hands the InnerText of the first element whose tag equals
        /// name, together with def, to String2Value. A null or empty array, or no match, returns
        /// def. Example: with &lt;Scale&gt;2&lt;/Scale&gt; present, GetParam&lt;float&gt;("Scale",
        /// 1f) passes "2" and 1f on.
        /// </summary>
        public T GetParam<T>(string name, T def = default(T))
        {
            if (Params == null || Params.Length == 0)
                return def;
            for (int i = 0; i < Params.Length; i++)
            {
                if (Params[i].Name == name)
                {
                    string val = Params[i].InnerText;
                    return val.String2Value<T>(def);
                }
            }
            return def;
        }
    }

    public class BiomePlantData
    {
        public g_emBiomePlaceType Type;
        public string PlantName;
        public float Param;
        public int LoveLing = 1;
    }

    public class BiomeAnimalData
    {
        public string AnimalName;
        [XmlArrayItem("li")]
        public List<string> Terrains;
        /// <summary>
        /// Each cluster and count field defaults to 1 when not given, and Terrains stays null if
        /// its element is absent.
        /// </summary>
        public int ClusterRadius = 1;
        public int ClusterCount = 1;
        public int Count = 1;
        public int LoveLing = 1;
    }

    public class BiomeWeatherData
    {
        /// <summary>
        /// Holds concrete weather values, whereas a freshly deserialised instance starts every
        /// field at float.MinValue.
        /// </summary>
        public static BiomeWeatherData _Base = new BiomeWeatherData()
        {
            ProtectTempMinAdd = 0,
            ProtectTempMaxAdd = 0,

            // 基础温度
            ProtectYear = 1,
            TempTopMin = -20,
            TempTopMax = 35,
            TempOffset = 10,

            SunMin = 10,
            SunMax = 100
        };

        public float ProtectYear = float.MinValue;
        public float ProtectTempMinAdd = float.MinValue;
        public float ProtectTempMaxAdd = float.MinValue;

        // 最终温度
        public float TempTopMin = float.MinValue;
        public float TempTopMax = float.MinValue;

        // 基础日照
        public float SunMin = float.MinValue;
        public float SunMax = float.MinValue;

        public float TempOffset = float.MinValue;
    }

    public class BiomeNeedData
    {
        /// <summary>
        /// SubSpeed reads li children into an array and is null if the element is missing.
        /// </summary>
        [XmlArrayItem("li")]
        public float[] SubSpeed;
        public string Damage;
    }

    public class BiomeNeedDatas
    {
        public BiomeNeedData Food;
        public BiomeNeedData Water;
        public BiomeNeedData Rest;
        public BiomeNeedData Fun;
    }

    public class BiomeSeasonWeatherData
    {
        [XmlAttribute]
        public g_emWeatherKind Kind;
        [XmlAttribute]
        public float Rate;
        [XmlAttribute]
        public float Thunder;
        /// <summary>
        /// Weight 0.5 and Duration 1 apply when a Weathers li element lacks those attributes, while
        /// Rate and Thunder fall back to 0.
        /// </summary>
        [XmlAttribute]
        public float Weight = 0.5f;
        [XmlAttribute]
        public float Duration = 1;
    }

    public class BiomeSeasonData
    {
        public string DaySound;
        public string NightSound;
        [XmlArrayItem("li")]
        public List<BiomeSeasonWeatherData> Weathers;

        /// <summary>
        /// Read as an attribute of the season element; it stays int.MinValue when absent.
        /// </summary>
        [XmlAttribute]
        public i32 Length = i32.MinValue;
    }

    public class BiomeSeasonsDatas
    {
        public BiomeSeasonData Spring;
        public BiomeSeasonData Summer;
        public BiomeSeasonData Autumn;
        public BiomeSeasonData Winter;
    }
    public class BiomeSpecialData
    {
        public g_emBiomePlaceType Type;
        public string Source;
        /// <summary>
        /// Keeps int.MinValue when the Special element omits Param.
        /// </summary>
        public i32 Param = i32.MinValue;
        public string Name;
    }

    public class BiomeEnvironmentDisease
    {
        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Base;
        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> HighTemp;
        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> LowTemp;
    }

    public class BiomeDef
    {
        /// <summary>
        /// _Init is true here, unlike the false start of parsed entries, and PlantReproduce is 0.5
        /// against its float.MinValue initialiser.
        /// </summary>
        public static BiomeDef _Base = new BiomeDef()
        {
            PlantReproduce = 0.5f,
            _Init = true,
        };
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        [XmlArrayItem("li")]
        public List<ItemGroup> BeginItem;
        [XmlArrayItem("li")]
        public List<ItemGroup> BeginItem2;
        public BiomeRenderLayer BurshLayer1;
        public BiomeRenderLayer BurshLayer2;
        public BiomeWeatherData Weather;
        public BiomeNeedDatas Needs;
        public BiomeEnvironmentDisease EnvironmentDisease;
        [XmlArray("Plants")]
        [XmlArrayItem("Plant")]
        public List<BiomePlantData> Plants;
        public BiomeSeasonsDatas Seasons;
        [XmlArray("Specials")]
        [XmlArrayItem("Special")]
        public List<BiomeSpecialData> Specials;
        public string PlantGroup;
        public float PlantReproduce = float.MinValue;
        [XmlArray("Animals")]
        [XmlArrayItem("Animal")]
        public List<BiomeAnimalData> Animals;
        [XmlArrayItem("li")]
        public List<string> BGM;
        [XmlArrayItem("li")]
        public List<string> PlantAble;
        [XmlArrayItem("li")]
        public List<string> DisciplePlantAble;
        /// <summary>
        /// Never read from XML, so it starts false on each deserialised biome.
        /// </summary>
        [XmlIgnore]
        public bool _Init = false;
    }

    public class BiomeDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Biome")]
        public List<BiomeDef> Biomes = new List<BiomeDef>();
    }
}
