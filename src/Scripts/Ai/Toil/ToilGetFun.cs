/*
 * Entertainment. Each tick raises the NPC's Fun need by the activity's efficiency per second, or
 * by 1 when none is set. This continues until the activity's duration (30 seconds by default) has
 * passed or the need reaches 100. On completion it grants the activity's skill experience when one
 * is configured. Only the activity id is saved, and the FunBase is found again lazily through the
 * NPC.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //娱乐：按娱乐项目的时长和效率增加娱乐值
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilGetFun : ToilBase
    {
        private const float DefaultDuration = 30f;
        private const float DefaultEfficiency = 1f;

        [JsonProperty]
        private int FunID;

        [JsonProperty]
        private g_emFunLookSkyType LookType;

        /// <summary>
        /// Not saved. Fun rebuilds it from FunID.
        /// </summary>
        private FunBase fun;

        public ToilGetFun()
        {
        }

        public ToilGetFun(FunBase f, g_emFunLookSkyType type)
        {
            fun = f;
            FunID = f != null ? f.ID : 0;
            LookType = type;
        }

        private FunBase Fun
        {
            get
            {
                // The lookup is retried on every access while it keeps failing, and it needs npc
                // to be set.
                if (fun == null && FunID > 0 && npc != null && npc.Fun != null)
                    fun = npc.Fun.GetFunBase(FunID);
                return fun;
            }
        }

        private float Duration
        {
            get { return Fun != null && Fun.def != null && Fun.def.Duration > 0 ? Fun.def.Duration : DefaultDuration; }
        }

        public override string ToilAnimation
        {
            get
            {
                if (Fun != null && Fun.def != null && !string.IsNullOrEmpty(Fun.def.Animation))
                    return Fun.def.Animation;
                // Without a configured animation, the Dance look type plays Dance and every other
                // type gets null.
                return LookType == g_emFunLookSkyType.Dance ? "Dance" : null;
            }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            float eff = Fun != null && Fun.def != null && Fun.def.Efficiency > 0 ? Fun.def.Efficiency : DefaultEfficiency;
            // Example: efficiency 2 over a 30-second activity adds about 60, unless the need
            // reaches 100 first.
            npc.Needs.AddNeedValue(g_emNeedType.Fun, eff * dt);
            SetProgress(unit.keeptime / Duration);
            if (unit.keeptime >= Duration || npc.Needs.GetNeedValue(g_emNeedType.Fun) >= 100f)
            {
                // Skill experience is granted once, only in the tick that completes the toil
                // normally.
                if (Fun != null && Fun.def != null && Fun.def.AddExpSkill != g_emNpcSkillType.None && Fun.def.AddExp > 0)
                    npc.PropertyMgr.SkillData.AddSkillExp(Fun.def.AddExpSkill, Fun.def.AddExp);
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        public override string GetToilKey()
        {
            return "fun";
        }

        public override string GetDesc()
        {
            return TFMgr.Get("娱乐");
        }
    }
}
