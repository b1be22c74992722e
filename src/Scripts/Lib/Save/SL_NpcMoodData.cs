/*
 * Saved NPC mood state: MID, RValue and CValue, the active NpcMood list, and a float per string
 * key in MoodValueTol. Both collections start empty.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// NPC情绪存档数据
    /// </summary>
    public class SL_NpcMoodData
    {
        public int MID;
        public float RValue;
        public float CValue;
        public List<NpcMoodMgr.NpcMood> Moods = new List<NpcMoodMgr.NpcMood>();
        public Dictionary<string, float> MoodValueTol = new Dictionary<string, float>();
    }
}
