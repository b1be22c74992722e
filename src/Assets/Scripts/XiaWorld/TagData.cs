/*
 * Keeps a map from tag name to an integer level for one object and answers lookups against it. A
 * missing tag reads as level 0 through GetTagLevel, so only HasTag tells a missing tag from one
 * set to 0. The ranged CheckTag instead returns 1 for a tag that is present at level 0, so a match
 * is always positive.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// 标签与其强度
    /// </summary>
    public class TagData
    {
        private Dictionary<string, int> m_mapTags = new Dictionary<string, int>();

        public Thing Owner { get; private set; }

        public TagData()
        {
        }

        public TagData(Thing owner)
        {
            Owner = owner;
        }

        public void SetTag(string name, int level)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // Setting a tag that already exists overwrites its level, and a null or empty name is
            // ignored.
            m_mapTags[name] = level;
        }

        public void RemoveTag(string name)
        {
            m_mapTags.Remove(name);
        }

        public int GetTagLevel(string name)
        {
            int v;
            if (name != null && m_mapTags.TryGetValue(name, out v))
            {
                return v;
            }
            return 0;
        }

        public int CheckTag(string name)
        {
            return GetTagLevel(name);
        }

        /// <summary>
        /// 标签强度在 [min,max] 之内时返回强度，否则 0
        /// </summary>
        public int CheckTag(string name, int min, int max)
        {
            int v;
            if (name == null || !m_mapTags.TryGetValue(name, out v))
            {
                return 0;
            }
            if (v < min || v > max)
            {
                return 0;
            }
            // A tag stored at 0, checked with min 0 and max 9999, returns 1 rather than 0, so
            // callers that test for a result above 0 still accept it.
            return v == 0 ? 1 : v;
        }

        public bool HasTag(string name)
        {
            return name != null && m_mapTags.ContainsKey(name);
        }
    }
}
