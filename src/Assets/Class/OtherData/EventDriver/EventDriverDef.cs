/*
 * XML-serializable event driver definitions. EventDefs maps an Events root holding a List of Event
 * items to EventDef objects. Parent and Name are read as attributes and the other fields as child
 * elements.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    namespace EventDriver
    {
        public class EventDef
        {
            /// <summary>
            /// Not read from XML, so it is false on each deserialized entry and true only where
            /// code sets it, as on _Base.
            /// </summary>
            [XmlIgnore]
            public bool _Init;
            /// <summary>
            /// 父
            /// </summary>
            [XmlAttribute]
            public string Parent;

            /// <summary>
            /// 名字
            /// </summary>
            [XmlAttribute]
            public string Name;
            /// <summary>
            /// 类路径
            /// </summary>
            public string ClassName;

            /// <summary>
            /// 名字
            /// </summary>
            public string DisplayName;
            /// <summary>
            /// 描述
            /// </summary>
            public string Desc;

            public string ParamStr;
            /// <summary>
            /// Stays int.MinValue when the XML gives no value, which sets it apart from an explicit
            /// 0. _Base uses 0.
            /// </summary>
            public int ParamInt=int.MinValue;
            static public EventDef _Base=new EventDef() { _Init=true,ParamInt=0};
        }

        [XmlRoot("Events")]
        public class EventDefs
        {
            [XmlArray("List"), XmlArrayItem("Event")]
            public List<EventDef> Drivers = new List<EventDef>();
        }
    }
}
