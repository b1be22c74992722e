/*
 * Saved secret-event state: every SecretData entry, plus a trigger time per ID. Both collections
 * start empty.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 密事存档数据
    /// </summary>
    public class SL_STORY
    {
        public List<SecretData> Secrets = new List<SecretData>();
        //密事ID -> 上次触发时间
        public Dictionary<int, float> LastTrigger = new Dictionary<int, float>();
    }
}
