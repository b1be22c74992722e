/*
 * Contract for what a fabao can aim at, either a fight body or another fabao as FB_Type tells,
 * giving its position, height, angle, lock count and hit handling.
 */
using UnityEngine;

namespace XiaWorld
{
    namespace Fight
    {
        //法宝攻击目标
        public interface IFaBaoTarget
        {
            int FB_Key { get; }

            Vector3 FB_TargetPos { get; }

            float FB_TargetHeight { get; }

            float FB_TargetAng { get; }

            g_emFaBaoTargetType FB_Type { get; }

            int FB_LockCount { get; set; }

            bool FB_IsVaild(Npc from, bool checkmod = true);

            bool FB_BeHit(FabaoBase fabao);

            int FB_ID { get; }
        }
    }
}
