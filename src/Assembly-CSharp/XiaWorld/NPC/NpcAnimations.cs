/*
 * Loads each NPC animation's length and loop flag from the Settings/Npc/Animations tables into a
 * map keyed by name, and looks entries up by that name. Init must run before GetAnimationData, and
 * calling Init again rebuilds the map from empty.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// Npc动作的时长与是否循环 Settings/Npc/Animations/*.txt (Name, Length, Loop)
    /// </summary>
    public class NpcAnimations
    {
        public class AnimationData
        {
            public string name;
            public float length;
            public bool loop;
        }

        private Dictionary<string, AnimationData> m_mapAnimations = new Dictionary<string, AnimationData>();

        public void Init()
        {
            m_mapAnimations.Clear();
            ModsMgr.Instance.LoadTable("Settings/Npc/Animations", delegate (KTabObject tab, int flag, string filepath)
            {
                // Data rows start at 3. Rows with an empty Name are skipped, and a later row with
                // the same name, in this or another loaded table, overwrites the earlier one.
                for (int i = 3; i <= tab.Row; i++)
                {
                    string name = tab.GetValue<string>(i, "Name");
                    if (string.IsNullOrEmpty(name))
                        continue;
                    m_mapAnimations[name] = new AnimationData()
                    {
                        name = name,
                        length = tab.GetValue<float>(i, "Length"),
                        loop = tab.GetValue<int>(i, "Loop") > 0,
                    };
                }
            });
            KLog.Dbg("Load Animations Count:" + m_mapAnimations.Count);
        }

        public AnimationData GetAnimationData(string name)
        {
            AnimationData data = null;
            // A null or empty name returns null without touching the dictionary, whose lookup
            // would throw on null.
            if (!string.IsNullOrEmpty(name))
                m_mapAnimations.TryGetValue(name, out data);
            return data;
        }
    }
}
