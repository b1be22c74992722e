/*
 * Saved state of one thing. Basic values are appended through SetInt, SetFloat and SetString. On
 * load, GetInt, GetFloat and GetString read them back through one cursor per list, so within each
 * type the reads must follow the write order. Reading past the end returns 0, 0f or null instead
 * of throwing.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 物体存档数据：基础值按写入顺序存放，读取时按相同顺序取出
    /// </summary>
    public class SL_Thing
    {
        /// <summary>
        /// Each type has its own list. SetInt(1), SetFloat(2), SetInt(3) therefore reads back as
        /// the ints 1 and 3 and the float 2, whatever order the types are read in.
        /// </summary>
        public List<int> Ints = new List<int>();
        public List<float> Floats = new List<float>();
        public List<string> Strings = new List<string>();

        public int Rate;
        public int AtRoomID;
        public string lua;

        public SL_Npc Npc;
        public SL_Building Building;

        /// <summary>
        /// Cursors start at 0 and only move forward; nothing resets them, so each value can be read
        /// once per object.
        /// </summary>
        private int m_nIntIndex;
        private int m_nFloatIndex;
        private int m_nStringIndex;

        public void SetInt(int v)
        {
            Ints.Add(v);
        }

        public void SetFloat(float v)
        {
            Floats.Add(v);
        }

        public void SetString(string v)
        {
            Strings.Add(v);
        }

        /// <summary>
        /// Example: after SetInt(5) and SetInt(7), calls return 5, then 7, then 0.
        /// </summary>
        public int GetInt()
        {
            if (m_nIntIndex >= Ints.Count)
            {
                return 0;
            }
            return Ints[m_nIntIndex++];
        }

        public float GetFloat()
        {
            if (m_nFloatIndex >= Floats.Count)
            {
                return 0f;
            }
            return Floats[m_nFloatIndex++];
        }

        /// <summary>
        /// An exhausted list returns null, not an empty string.
        /// </summary>
        public string GetString()
        {
            if (m_nStringIndex >= Strings.Count)
            {
                return null;
            }
            return Strings[m_nStringIndex++];
        }
    }
}
