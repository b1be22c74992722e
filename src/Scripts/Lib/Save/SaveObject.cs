/*
 * Serializes values to and from XML through a registry keyed by exact runtime type. Vector3,
 * Vector2, List<int> and List<Vector3> have their own iSaveObject handlers, and every other type
 * falls back to the built-in XmlTextWriter/XmlTextReader conversions. ListSaveObj calls back into
 * SaveObject for each element, so list items go through the same lookup.
 */
using System;
using System.Xml;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;


namespace XiaWorld
{
    public static class SaveObject
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards. Lookup uses the exact
        /// type, so a List&lt;float&gt; or a derived type takes the fallback.
        /// </summary>
        static Dictionary<Type, iSaveObject> lisSaveObjs;

        /// <summary>
        /// 返回true表示执行了xml自带序列化方法
        /// </summary>
        public static bool WriteValue(object obj, XmlTextWriter xml)
        {
            Type t = obj.GetType();

            iSaveObject so;
            if (lisSaveObjs.TryGetValue(t,out so))
            {
                so.Save(obj, xml);
            }
            else
            {
                // The fallback path returns true; a registered handler returns false.
                xml.WriteValue(obj);
                return true;
            }
            return false;
        }

        public static object ReadValue(Type t, XmlTextReader xml)
        {
            iSaveObject so;
            if (lisSaveObjs.TryGetValue(t, out so))
            {
                return so.Load(xml);
            }
            // ReadContentAs converts the current node's text content to type t.
            return xml.ReadContentAs(t, null);
        }

        static SaveObject()
        {
            Dictionary<Type, iSaveObject> lis = new Dictionary<Type, iSaveObject>();
            lis.Add(typeof(Vector3), new V3SaveObj());
            lis.Add(typeof(Vector2), new V2SaveObj());
            lis.Add(typeof(List<int>), new ListSaveObj<int>());
            lis.Add(typeof(List<Vector3>), new ListSaveObj<Vector3>());
            lisSaveObjs = lis;
        }
    }

    public class V3SaveObj : iSaveObject
    {
        public void Save(object obj, XmlTextWriter xml)
        {
            // Writes x, y and z child elements in that order. Load reads them back by position
            // without checking names, so the two orders must match.
            Vector3 v = (Vector3)obj;
            xml.WriteElementString("x", XmlConvert.ToString(v.x));
            xml.WriteElementString("y", XmlConvert.ToString(v.y));
            xml.WriteElementString("z", XmlConvert.ToString(v.z));
        }

        public object Load(XmlTextReader xml)
        {
            Vector3 v = new Vector3();
            v.x = xml.ReadElementContentAsFloat();
            v.y = xml.ReadElementContentAsFloat();
            v.z = xml.ReadElementContentAsFloat();
            return v;
        }
    }

    public class V2SaveObj : iSaveObject
    {
        public void Save(object obj, XmlTextWriter xml)
        {
            Vector2 v = (Vector2)obj;
            xml.WriteElementString("x", XmlConvert.ToString(v.x));
            xml.WriteElementString("y", XmlConvert.ToString(v.y));
        }

        public object Load(XmlTextReader xml)
        {
            Vector2 v = new Vector2();
            v.x = xml.ReadElementContentAsFloat();
            v.y = xml.ReadElementContentAsFloat();
            return v;
        }
    }

    public class ListSaveObj<T> : iSaveObject
    {
        public void Save(object obj, XmlTextWriter xml)
        {
            List<T> lis = (List<T>)obj;
            foreach (T item in lis)
            {
                xml.WriteStartElement("li");
                // Each item sits in its own <li> element so Load can tell where it ends.
                SaveObject.WriteValue(item, xml);
                xml.WriteEndElement();
            }
        }

        public object Load(XmlTextReader xml)
        {
            List<T> lis = new List<T>();
            // Reads consecutive <li> elements until a different node appears, so an empty list
            // writes nothing and loads back as an empty list.
            while (xml.IsStartElement("li"))
            {
                xml.ReadStartElement("li");
                lis.Add((T)SaveObject.ReadValue(typeof(T), xml));
                xml.ReadEndElement();
            }
            return lis;
        }
    }
}
