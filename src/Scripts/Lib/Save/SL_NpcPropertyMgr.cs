/*
 * Saved NPC property data; it holds only the mood record.
 */
namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// NPC属性存档数据
    /// </summary>
    public class SL_NpcPropertyMgr
    {
        public SL_NpcMoodData MoodData;
    }
}
