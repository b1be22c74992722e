/*
 * Holds one backstory row: which race, sex and grade it fits, when it begins, and the bonuses it
 * gives. The arrays have fixed sizes: five base properties, one slot per skill type for level and
 * liking, and six feature names.
 */
namespace XiaWorld
{
    // 背景故事 Settings/Npc/Backstories/*.txt
    public class NpcBackstoryData
    {
        public int ID;
        public string Race;
        public g_emBackstoryGrades Grades;
        public g_emNpcSex Sex;
        public string Name;
        public string Desc;
        public int BeginYear;
        public bool NotJoinGameStart;
        public int[] BaseProperty = new int[5];                             // 五系加成
        public int[] SkillLevel = new int[(int)g_emNpcSkillType._Count];    // 技能等级加成
        public int[] SkillLove = new int[(int)g_emNpcSkillType._Count];     // 技能喜好
        public string[] Features = new string[6];
    }
}
