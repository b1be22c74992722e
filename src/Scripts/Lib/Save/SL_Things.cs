/*
 * Saved contents of the thing manager. Small plants and hides are kept only as name-to-int-list
 * maps instead of as Thing objects. HotKeyEx, NormalWeapons and MID are stored alongside them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 物体管理器存档数据
    /// </summary>
    public class SL_Things
    {
        /// <summary>
        /// TypeNameHandling.Auto writes a $type entry only when an item's runtime type differs from
        /// Thing, so subclasses survive the round trip.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public List<Thing> Things = new List<Thing>();

        //不需要单独保存的小植物：定义名 -> 位置
        public Dictionary<string, List<int>> SmallPlants = new Dictionary<string, List<int>>();
        /// <summary>
        /// Same name-to-int-list layout as SmallPlants.
        /// </summary>
        public Dictionary<string, List<int>> SmallHides = new Dictionary<string, List<int>>();

        public Dictionary<int, List<int>> HotKeyEx = new Dictionary<int, List<int>>();
        public Dictionary<string, int> NormalWeapons = new Dictionary<string, int>();
        public int MID;
    }
}
