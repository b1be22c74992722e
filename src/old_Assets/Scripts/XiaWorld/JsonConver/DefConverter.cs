/*
 * Turns ThingDef, GongDef and MagicDef references into single JSON strings and back by looking the
 * names up in ThingMgr or PracticeMgr. ReadJson and WriteJson share one format, so a change to
 * either must be mirrored in the other.
 */
using System;
using Newtonsoft.Json;

namespace XiaWorld.JsonConver
{
    //存档里的定义只存名字(物体定义为"类型:名字")，读档时从各自的管理器取回同一个定义
    public class DefConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Compares exact types, so subclasses of these defs are not routed here.
            return objectType == typeof(ThingDef) || objectType == typeof(GongDef) || objectType == typeof(MagicDef);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string val = (string)reader.Value;
            if (string.IsNullOrEmpty(val))
            {
                return null;
            }
            if (objectType == typeof(ThingDef))
            {
                // Splits at the first colon: the text before it must name a g_emThingType member,
                // and the rest is the def name.
                int i = val.IndexOf(':');
                g_emThingType type = (g_emThingType)Enum.Parse(typeof(g_emThingType), val.Substring(0, i));
                return ThingMgr.Instance.GetDef(type, val.Substring(i + 1));
            }
            if (objectType == typeof(GongDef))
            {
                return PracticeMgr.Instance.GetGongDef(val);
            }
            // Any other requested type is taken as MagicDef.
            return PracticeMgr.Instance.GetMagicDef(val);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            ThingDef thingdef = value as ThingDef;
            if (thingdef != null)
            {
                writer.WriteValue(thingdef.Type + ":" + thingdef.Name);
            }
            else if (value is GongDef)
            {
                writer.WriteValue(((GongDef)value).Name);
            }
            else
            {
                writer.WriteValue(((MagicDef)value).Name);
            }
        }
    }
}
