/*
 * When the modifier ends, a visitor that has not joined and is still alive and valid is made
 * friendly and starts leaving the map at once; entering and stepping do nothing.
 */
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    /// <summary>
    /// 访客：停留时间结束时,若没有加入门派则离开地图
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_Vistor : ModifierBase
    {
        /// <summary>
        /// Only members marked like this are saved under opt-in serialization, so the joined flag
        /// survives a reload.
        /// </summary>
        [JsonProperty] public bool Join;

        protected override void OnEnter()
        {
        }

        protected override void OnLeave()
        {
            Npc npc = Mgr.me;
            if (Join || npc.IsDeath || !npc.IsValid)
            {
                return;
            }
            npc.SetCamp(Fight.g_emFightCamp.Friend);
            npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobLeaveMap", null));
        }

        protected override void OnStep(float dt)
        {
        }
    }
}
