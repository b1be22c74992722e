/*
 * Lets Json.NET store an AreaTypeDef as just its Name string and, when reading, turn that name
 * back into the definition that AreaMgr.Instance.GetDef returns.
 */
using Newtonsoft.Json;
using System;
using static ModsMgr;

namespace XiaWorld.JsonConver
{
    public class AreaDefConverter : JsonConverter
    {
        public AreaDefConverter() { }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(AreaTypeDef);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The current token is cast to string, so a non-string token throws, and a null token
            // passes null on to GetDef.
            var val = (string)reader.Value;

            return AreaMgr.Instance.GetDef(val);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            AreaTypeDef room =(AreaTypeDef)value;
            writer.WriteValue(room.Name );
        }
    }
}
