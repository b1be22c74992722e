/*
 * Saved state for the event driver. It holds the driver name, the pending events with their extra
 * data, the weight modifiers, and the day each event type last happened.
 */
using System.Collections.Generic;

namespace XiaWorld.SaveLoad
{
    /// <summary>
    /// 事件驱动存档数据
    /// </summary>
    public class SL_EVENTDRIVER
    {
        public string Driver;
        public int LastTryDay;

        //待发生事件：{事件ID, 时间, 附加数据ID}
        public List<float[]> Events = new List<float[]>();

        public int EventDataID;
        public Dictionary<int, GameEventMgr.EventSaveData> EventData = new Dictionary<int, GameEventMgr.EventSaveData>();

        public List<GameEventMgr.WeightModifier> WeightModifiers = new List<GameEventMgr.WeightModifier>();

        //事件类型 -> 上次发生的天数
        public Dictionary<string, int> LastHappen = new Dictionary<string, int>();

        public int GetLastHappen(string name)
        {
            int day;
            if (LastHappen.TryGetValue(name, out day))
            {
                return day;
            }
            // An event type that was never recorded reads as day 0.
            return 0;
        }

        public void SetLastHappen(string name, int day)
        {
            // Overwrites any earlier day recorded for the same name.
            LastHappen[name] = day;
        }
    }
}
