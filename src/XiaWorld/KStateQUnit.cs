/*
 * One state in a KStateQ, holding callbacks for entering, stepping and leaving plus progress
 * flags. Only IsFinished, keeptime and Entered are serialized and copied by CopyFrom, so Left and
 * the callbacks stay as set on the rebuilt unit.
 */
using System;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class KStateQUnit
    {
        public Action<KStateQUnit> EnterState;
        public Action<float, KStateQUnit> StateStep;
        public Action<KStateQUnit> LeaveState;

        [JsonProperty]
        public bool IsFinished;

        [JsonProperty]
        public float keeptime;

        [JsonProperty]
        public bool Entered;

        public bool Left;

        public void CopyFrom(KStateQUnit unit)
        {
            IsFinished = unit.IsFinished;
            keeptime = unit.keeptime;
            Entered = unit.Entered;
        }
    }
}
