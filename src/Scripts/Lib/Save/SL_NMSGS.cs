/*
 * Saved message list. It starts empty, so a freshly built object never has a null list.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 消息存档数据
    /// </summary>
    public class SL_NMSGS
    {
        public List<MessageMgr.MessageData> data = new List<MessageMgr.MessageData>();
    }
}
