/*
 * XML root type: a Weathers element whose List child holds Weather entries, each read into a
 * WeatherDef.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    [XmlRoot("Weathers")]
    public class WeatherDefs
    {
        
        [XmlArray("List")]
        [XmlArrayItem("Weather")]
        public List<WeatherDef> Weathers = new List<WeatherDef>();
    }
}
