/*
 * Saved terrain stored as inverted lists. Top, Under and Stuff map a name to the cells that carry
 * it, Dir maps a g_emThingDir to its cells, and Size records the grid. One entry therefore covers
 * every cell that shares a value.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 地形存档数据：地形/材料/方向 -> 格子列表
    /// </summary>
    public class SL_TerrainData
    {
        public int Size;
        public Dictionary<string, List<int>> Top = new Dictionary<string, List<int>>();
        public Dictionary<string, List<int>> Under = new Dictionary<string, List<int>>();
        public Dictionary<string, List<int>> Stuff = new Dictionary<string, List<int>>();
        public Dictionary<g_emThingDir, List<int>> Dir = new Dictionary<g_emThingDir, List<int>>();
    }
}
