/*
 * Fills placeholders in an NPC story text and returns null when the text needs something that was
 * not supplied. That means another NPC for any of the three other-person tags, or an object name
 * for [OBJ]. After these local replacements, the text goes to GameDefine.GetFixedStory along with
 * both NPCs.
 */
namespace XiaWorld
{
    //Npc故事文本的标签替换：[TIME]时辰描述，[OBJ]涉及的物体，其余人物标签见GameDefine.GetFixedStory
    public class GMyUBB
    {
        /// <summary>
        /// A single shared instance that callers use directly.
        /// </summary>
        public static GMyUBB inst = new GMyUBB();

        private static readonly string[] OtherTags = new string[] { "[HENAME]", "[HIS]", "[HE]" };

        //文本需要的对象缺失时返回null
        public string ParseStory(string story, Npc me, Npc other, string obj)
        {
            if (string.IsNullOrEmpty(story))
            {
                return null;
            }
            if (other == null)
            {
                // Any one of these tags without another NPC rejects the whole text.
                foreach (string tag in OtherTags)
                {
                    if (story.Contains(tag))
                    {
                        return null;
                    }
                }
            }
            if (story.Contains("[OBJ]"))
            {
                if (string.IsNullOrEmpty(obj))
                {
                    return null;
                }
                story = story.Replace("[OBJ]", obj);
            }
            if (story.Contains("[TIME]"))
            {
                story = story.Replace("[TIME]", NpcStoryDefine.GetTimeDesc());
            }
            return GameDefine.GetFixedStory(me, story, other);
        }
    }
}
