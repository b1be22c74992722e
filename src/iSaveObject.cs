/*
 * Contract for writing an object to XML and reading one back.
 */
using System.Xml;
using System.Xml.Serialization;

namespace XiaWorld
{
    public interface iSaveObject
    {
        void Save(object obj, XmlTextWriter xml);
        object Load(XmlTextReader xml);
    }
}
