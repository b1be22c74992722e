/*
 * Saved place data: PlaceData keyed by string in Founded, plus a MapExploreData list. Both start
 * empty.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 地点存档数据
    /// </summary>
    public class SL_PlACE
    {
        public Dictionary<string, PlacesMgr.PlaceData> Founded = new Dictionary<string, PlacesMgr.PlaceData>();
        public List<PlacesMgr.MapExploreData> MapExplors = new List<PlacesMgr.MapExploreData>();
    }
}
