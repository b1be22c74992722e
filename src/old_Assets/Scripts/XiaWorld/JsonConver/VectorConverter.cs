/*
 * Saves Unity Vector2 and Vector3 values as JSON objects keyed x, y and, for Vector3, z, and
 * rebuilds them from those keys on load.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace XiaWorld.JsonConver
{
    //Vector2/Vector3只存分量(x,y[,z])
    public class VectorConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Vector3) || objectType == typeof(Vector2);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loads the whole object before reading keys, so they may come in any order.
            JObject o = JObject.Load(reader);
            float x = o.Value<float>("x");
            float y = o.Value<float>("y");
            // The requested type alone picks the result: a Vector2 ignores any z key, e.g.
            // {x:1,y:2,z:3} read as Vector2 gives (1,2).
            if (objectType == typeof(Vector2))
            {
                return new Vector2(x, y);
            }
            return new Vector3(x, y, o.Value<float>("z"));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            // Anything that is not a Vector2 is unboxed as a Vector3, matching CanConvert's two
            // types.
            if (value is Vector2)
            {
                Vector2 v2 = (Vector2)value;
                writer.WritePropertyName("x");
                writer.WriteValue(v2.x);
                writer.WritePropertyName("y");
                writer.WriteValue(v2.y);
            }
            else
            {
                Vector3 v3 = (Vector3)value;
                writer.WritePropertyName("x");
                writer.WriteValue(v3.x);
                writer.WritePropertyName("y");
                writer.WriteValue(v3.y);
                writer.WritePropertyName("z");
                writer.WriteValue(v3.z);
            }
            writer.WriteEndObject();
        }
    }
}
