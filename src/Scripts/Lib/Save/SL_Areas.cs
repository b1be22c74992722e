/*
 * Saved list of areas and the MID value. Each item carries a type name when needed, so derived
 * areas reload as their own type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 区域存档数据
    /// </summary>
    public class SL_Areas
    {
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<AreaBase> Areas = new List<AreaBase>();
        public int MID;
    }
}
