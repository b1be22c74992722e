/*
 * Plain data record for one reincarnation body, with no behaviour of its own; every field is
 * public and is filled by whatever code reads the settings files.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    // 轮回身数据 Settings/Npc/Reincarnate/*.txt
    public class ReincarnateData
    {
        public int ID;
        public int Age;
        public int BackStory1;
        public int BackStory2;
        public int BackStory3;
        public string ClothesStuff;
        public string Desc;
        public g_emNpcBodyType BodyType;
        public string FristName;
        public string LastName;
        public int Hair;
        public int Beard;
        public int IsHide;
        public int BodyColor;
        public g_emNpcSex Sex;
        /// <summary>
        /// These have no initializer, so both lists and Relations stay null until something assigns
        /// them; check for null before iterating.
        /// </summary>
        public List<string> Features;
        public List<string> Experiences;
        public Dictionary<int, string> Relations;   // 轮回身ID -> 关系
    }
}
