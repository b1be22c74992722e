/*
 * Tracks one snow depth for the whole map, from 0 to 255, rather than per cell. Step adds 0.5 per
 * second while it snows below zero and melts 0.05 per degree per second above zero; at 10 degrees
 * that is 0.5 per second. GetSnow reports that depth for any cell outside a Room area. Only the
 * depth is saved, and Step does nothing until Init has set the map and its world has weather.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 积雪：下雪且冰冻时积起来，回暖时化掉；屋里没有雪
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SnowMapData
    {
        [JsonProperty]
        private float m_fSnow;

        private Map map;

        public void Init(Map m)
        {
            map = m;
        }

        public byte GetSnow(int key)
        {
            // Area lookup is skipped when AreaMgr has no instance, so every cell then shows the
            // map depth.
            if (AreaMgr.Instance != null && AreaMgr.Instance.CheckArea(key, "Room") != null)
            {
                return 0;
            }
            return (byte)Mathf.Clamp(m_fSnow, 0, 255);
        }

        public void Step(float dt)
        {
            if (map == null || map.World == null || map.World.Weather == null)
            {
                return;
            }
            float temp = map.GetGlobleTemperature();
            if (map.World.Weather.CurWeather == g_emWeatherKind.Snow && temp < 0)
            {
                m_fSnow = Mathf.Min(255, m_fSnow + dt * 0.5f);
            }
            else if (temp > 0 && m_fSnow > 0)
            {
                // At exactly 0 degrees, or when it snows above zero, the depth stays unchanged.
                m_fSnow = Mathf.Max(0, m_fSnow - dt * temp * 0.05f);
            }
        }
    }
}
