/*
 * Every six seconds of accumulated step time, plays an effect at the owner's position.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_SysNewYear : ModifierBase
    {
        /// <summary>
        /// dd is not serialized, so after a load the six-second count starts again from zero.
        /// </summary>
        private float dd;
        protected override void OnEnter()
        {
        }

        protected override void OnLeave()
        {
        }

        protected override void OnStep(float dt)
        {
            dd += dt;
            if (dd >= 6)
            {
                EffectPool.Instance.GetEffect(100005, Mgr.me.Pos, 5,false);
                dd = 0;
            }
        }
        
    }
}
