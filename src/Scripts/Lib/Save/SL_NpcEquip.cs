/*
 * Saved NPC equipment: Normal, plus a map from slot to item ID that starts empty.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// NPC装备存档数据
    /// </summary>
    public class SL_NpcEquip
    {
        public int Normal;
        //装备位 -> 物品ID
        public Dictionary<int, int> Equips = new Dictionary<int, int>();
    }
}
