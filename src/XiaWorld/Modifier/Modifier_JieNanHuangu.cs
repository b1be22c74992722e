/*
 * Every five minutes of step time, damages one random bone part of the owner by a random amount
 * between 0.1 and 0.5 under the JieNanHuangu label.
 */
using Newtonsoft.Json;
using THEDARK;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_JieNanHuangu : ModifierBase
    {
        /// <summary>
        /// t starts far above the 300 threshold so the first step deals damage at once; it is
        /// serialized, so a loaded save keeps its progress.
        /// </summary>
        [JsonProperty]private float t = 999999f;
        protected override void OnEnter()
        {
           
        }

        protected override void OnLeave()
        {
           
        }

        protected override void OnStep(float dt)
        {
            t += dt;
            if (t >= 5 * 60)
            {
                t = 0;
                var part = Mgr.me.PropertyMgr.BodyData.RandomPart(g_emBodyPartKind.Bone);
                // If no bone part is found, nothing is damaged but the timer has still been reset.
                if (part != null)
                    Mgr.me.PropertyMgr.BodyData.AddDamage(part, "JieNanHuangu", World.RandomRange(0.1f,0.5f));
            }
            
        }
    }
}
