/*
 * A combat component bound to a Thing that registers itself with FightMgr under its camp. It
 * tracks a target and an attack treasure by id, the learned skills with the time of each one's
 * last cast, and several countdown timers. Step runs each tick: it counts the timers down,
 * advances casting, and looks for a new target when the current one is no longer a valid opponent.
 * If fighting, it then launches the treasure, lets non-player NPCs pick a skill, and strikes in
 * melee range. Targets and treasures are looked up again by id each time, so a vanished one simply
 * reads as null. It also serves as a treasure target through FB_BeHit.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗体：绑定在NPC或建筑上,记录阵营,目标,已学会的技能(技能名 -> 上次施放时间),
    /// 每帧处理警戒,近身攻击,技能吟唱与施放,以及法宝的放出与召回
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FightBody : IFaBaoTarget
    {
        /// <summary>
        /// Compared against the distance between the two ViewPos values in Step.
        /// </summary>
        public const float MELEE_RANGE = 1.6f;

        [JsonProperty]
        public g_emFightCamp Camp { get; private set; }

        [JsonProperty]
        public g_emFightBodyType Type { get; private set; }

        /// <summary>
        /// A value of float.MinValue means the skill is ready at once; any other value is the
        /// TolSecond of its last cast.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, float> Skills { get; private set; }

        [JsonProperty]
        public string NormalAttack { get; private set; }

        [JsonProperty]
        public float WarningRange { get; private set; }

        [JsonProperty]
        public bool IsFighting { get; set; }

        [JsonProperty]
        public bool IsAttacker { get; set; }

        [JsonProperty]
        public bool AutoNext { get; set; }

        //进攻者的剩余进攻时间
        [JsonProperty]
        public float AttackTime { get; set; }

        //开始攻击前的等待
        [JsonProperty]
        public float AttackWait { get; set; }

        //逃跑中,不会还手
        [JsonProperty]
        public float RunAway { get; set; }

        //最后一次伤害自己的NPC
        [JsonProperty]
        public int LastHit { get; set; }

        [JsonProperty]
        public SkillCastData WaitCast { get; set; }

        [JsonProperty]
        public SkillCastData Casting { get; set; }

        [JsonProperty]
        private float m_fCastTime;

        [JsonProperty]
        private float m_fAttackCD;

        /// <summary>
        /// 0 means no target.
        /// </summary>
        [JsonProperty]
        private int m_nTargetID;

        [JsonProperty]
        private int m_nFabaoID;

        /// <summary>
        /// Not saved. It records whether this body is registered with FightMgr, so that adding and
        /// removing happen once each.
        /// </summary>
        private bool m_bInMgr;

        /// <summary>
        /// Throttles idle target searches to one per second. It is not saved, so a loaded body
        /// searches right away.
        /// </summary>
        private float m_fSeekCD;

        public Thing BindThing { get; private set; }

        public Npc Npc
        {
            get { return BindThing as Npc; }
        }

        public Thing Target
        {
            get
            {
                if (m_nTargetID <= 0)
                {
                    return null;
                }
                return ThingMgr.Instance.FindThingByID(m_nTargetID);
            }
        }

        //倒地(重伤,昏迷,濒死)
        public bool IsDown
        {
            // Any health state other than Normal or Demon counts as down. Non-NPC bodies are never
            // down.
            get { return Npc != null && Npc.HealthState != g_emNpcHealthState.Normal && Npc.HealthState != g_emNpcHealthState.Demon; }
        }

        public bool CantStop
        {
            get { return Npc != null && Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING); }
        }

        public FightBody()
        {
            Skills = new Dictionary<string, float>();
            WarningRange = 8f;
        }

        public void Init(Thing thing, g_emFightBodyType type)
        {
            BindThing = thing;
            Type = type;
            // Re-created if null so later skill lookups and writes don't throw.
            if (Skills == null)
            {
                Skills = new Dictionary<string, float>();
            }
            // A camp already set, such as one restored from a save, is kept; only an unset camp is
            // taken from the thing.
            if (Camp == g_emFightCamp.None)
            {
                Camp = thing.Camp;
            }
            if (!m_bInMgr && FightMgr.Instance != null)
            {
                FightMgr.Instance.AddFightBody(this);
                m_bInMgr = true;
            }
        }

        public void SetCamp(g_emFightCamp camp, bool interrupt = true)
        {
            if (camp == Camp)
            {
                return;
            }
            // Removed and re-added so that FightMgr's per-camp lookup, used by FindEnemy, finds
            // the body under its new camp.
            if (m_bInMgr)
            {
                FightMgr.Instance.RemoveFightBody(this);
            }
            Camp = camp;
            if (m_bInMgr)
            {
                FightMgr.Instance.AddFightBody(this);
            }
            if (interrupt)
            {
                InterruptFight();
            }
        }

        public void SetWarningRange(float r)
        {
            WarningRange = r;
        }

        public void SetNormalAttack(string skill)
        {
            NormalAttack = skill;
        }

        //incd: 学会时就在冷却中
        public void AddSkill(string name, bool incd)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // With incd and a live world, the current time is stored, so the skill waits a full
            // cooldown. Otherwise float.MinValue marks it ready.
            Skills[name] = incd && World.Instance != null ? World.Instance.TolSecond : float.MinValue;
        }

        private bool SkillReady(string name)
        {
            float last;
            if (!Skills.TryGetValue(name, out last))
            {
                return false;
            }
            FightSkillDef def = FightMgr.Instance.GetSkillDef(name);
            if (def == null)
            {
                return false;
            }
            // For example, a last cast at 100 s, now at 112 s and a cooldown of 10 s makes the
            // skill ready. Unknown skills or defs are never ready.
            return last == float.MinValue || World.Instance.TolSecond - last >= FightMgr.Instance.GetSkillCD(def, Npc);
        }

        public void SetTarget(Thing target)
        {
            // Targeting itself or null clears the target.
            m_nTargetID = target != null && target != BindThing ? target.ID : 0;
            //打一个已倒地的,是下令击杀(如Npc.FightWith的kill),打到死为止
            if (Npc != null && target != null && target.FightBody != null && target.FightBody.IsDown)
                Npc.KillNpc = target.ID;
        }

        public void SetLastHit(Npc npc)
        {
            if (npc != null)
            {
                LastHit = npc.ID;
            }
        }

        //准备施放技能,由吟唱处理(Step或渡劫Toil)
        public void CastSkill(string name, Thing target, int key)
        {
            if (string.IsNullOrEmpty(name) || FightMgr.Instance.GetSkillDef(name) == null)
            {
                return;
            }
            WaitCast = new SkillCastData()
            {
                Skill = name,
                Thing = target,
                TargetKey = key > 0 ? key : (target != null ? target.Key : 0),
            };
        }

        //开始吟唱时消耗灵气并进入冷却
        public void CostSkillLing(string name)
        {
            FightSkillDef def = FightMgr.Instance.GetSkillDef(name);
            if (def == null)
            {
                return;
            }
            if (Npc != null)
            {
                // The cost is scaled by the NPC's multiplier property: LingCost 50 at 1.2 removes
                // 60 ling. Cooldown is stamped at cast start, not at release.
                Npc.AddLing(-def.LingCost * Npc.GetProperty("NpcFight_SpellLingCostAddP"));
            }
            Skills[name] = World.Instance.TolSecond;
        }

        //放出攻击法宝：渡劫时攻击劫云,否则攻击当前目标
        public void CastFabao()
        {
            Npc npc = Npc;
            // Only one attack treasure at a time. Once the earlier one is gone or invalid,
            // GetFaBao returns null and a new one may launch.
            if (npc == null || FightMgr.Instance.FabaoMgr.GetFaBao(m_nFabaoID) != null)
            {
                return;
            }
            ItemThing item = npc.GetEquip(g_emEquipType.AtkFabao);
            // The equipped treasure must still hold ling to fly.
            if (item == null || item.Fabao == null || item.LingV <= 0f)
            {
                return;
            }
            IFaBaoTarget target = null;
            if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING))
            {
                // The cloud is found by the id kept in practice data. If that yields null, nothing
                // is launched.
                target = FightMgr.Instance.FabaoMgr.GetFaBao(npc.PropertyMgr.Practice.JieCloudID);
            }
            else if (Target != null && Target.FightBody != null)
            {
                target = Target.FightBody;
            }
            if (target == null)
            {
                return;
            }
            FabaoBase fabao = FightMgr.Instance.FabaoMgr.CreateFaBao(item, npc, 0, g_emFaBaoMode.None);
            fabao.SetTarget(target);
            m_nFabaoID = fabao.ID;
        }

        public void RecallFaBao(bool immediately)
        {
            FabaoBase fabao = FightMgr.Instance != null ? FightMgr.Instance.FabaoMgr.GetFaBao(m_nFabaoID) : null;
            if (fabao != null)
            {
                fabao.Recall(immediately);
            }
            // The id is cleared even when the treasure was already gone.
            m_nFabaoID = 0;
        }

        public void InterruptFight()
        {
            IsFighting = false;
            m_nTargetID = 0;
            WaitCast = null;
            Casting = null;
            RecallFaBao(false);
        }

        public void OnBeReduceDamage(Npc from)
        {
            if (from == null || from == BindThing)
            {
                return;
            }
            SetLastHit(from);
            // The attacker becomes the target only when not fleeing and the current target is no
            // longer a valid opponent for this NPC.
            if (RunAway <= 0f && (Target == null || Target.FightBody == null || !Target.FightBody.FB_IsVaild(Npc)))
            {
                SetTarget(from);
            }
            //挨打的还手(逃跑中的不还手)
            if (RunAway <= 0f && !IsFighting && Npc != null)
            {
                Npc.FightWith(from);
            }
        }

        public void OnPickUp()
        {
            InterruptFight();
            if (m_bInMgr)
            {
                FightMgr.Instance.RemoveFightBody(this);
                m_bInMgr = false;
            }
        }

        public void OnPutDown()
        {
            if (!m_bInMgr && FightMgr.Instance != null)
            {
                FightMgr.Instance.AddFightBody(this);
                m_bInMgr = true;
            }
        }

        public void Destroy()
        {
            InterruptFight();
            if (m_bInMgr && FightMgr.Instance != null)
            {
                FightMgr.Instance.RemoveFightBody(this);
            }
            m_bInMgr = false;
            BindThing = null;
        }

        public static bool IsEnemyCamp(g_emFightCamp a, g_emFightCamp b)
        {
            // None is never hostile, and a camp is never hostile to itself. Otherwise a pair is
            // hostile only if one side is Enemy, so two distinct non-Enemy camps don't fight.
            if (a == g_emFightCamp.None || b == g_emFightCamp.None || a == b)
            {
                return false;
            }
            return a == g_emFightCamp.Enemy || b == g_emFightCamp.Enemy;
        }

        public void Step(float dt)
        {
            if (BindThing == null || BindThing.IsDeath)
            {
                return;
            }
            if (RunAway > 0f)
            {
                RunAway -= dt;
            }
            if (AttackTime > 0f)
            {
                AttackTime -= dt;
            }
            if (AttackWait > 0f)
            {
                AttackWait -= dt;
            }
            if (m_fAttackCD > 0f)
            {
                m_fAttackCD -= dt;
            }
            // Casting advances before the target check, so a spell already under way still
            // resolves if the target is lost.
            StepCast(dt);

            if (m_fSeekCD > 0f)
            {
                m_fSeekCD -= dt;
            }
            Thing target = Target;
            if (target == null || target.FightBody == null || !target.FightBody.FB_IsVaild(Npc))
            {
                m_nTargetID = 0;
                target = null;
                //打完一个接着打的马上找下一个,找不到就结束战斗;闲着的进攻者每秒在警戒范围内找一次
                bool seek = (IsFighting && AutoNext) || IsAttacker || AttackTime > 0f;
                // While fighting, the search runs every tick regardless of m_fSeekCD. Idle bodies
                // search only when it has run out, and each search resets it to 1 s.
                if (seek && (IsFighting || m_fSeekCD <= 0f))
                {
                    m_fSeekCD = 1f;
                    target = FindEnemy();
                    SetTarget(target);
                    if (target == null && IsFighting)
                    {
                        InterruptFight();
                    }
                    //闲着的进攻者找到了就打上去
                    else if (target != null && !IsFighting && Npc != null)
                    {
                        Npc.FightWith(target);
                    }
                }
                else if (!seek && IsFighting)
                {
                    InterruptFight();
                }
                if (target == null)
                {
                    return;
                }
            }
            // Seeking alone can set a target without starting an attack; attacks need IsFighting,
            // no flight and no remaining wait.
            if (!IsFighting || RunAway > 0f || AttackWait > 0f)
            {
                return;
            }
            if (Npc != null && Npc.GetEquip(g_emEquipType.AtkFabao) != null)
            {
                CastFabao();
            }
            //玩家的弟子由玩家施法
            if (WaitCast == null && Casting == null && Npc != null && !Npc.IsPlayerThing)
            {
                AutoCastSkill(target);
            }
            // Melee runs on its own cooldown, alongside any treasure or skill cast this tick.
            if (m_fAttackCD <= 0f && Npc != null && Vector3.Distance(BindThing.ViewPos, target.ViewPos) <= MELEE_RANGE)
            {
                //下令击杀的倒地者,如JobKill一下结果
                if (target.FightBody.IsDown && Npc.KillNpc == target.ID)
                {
                    target.FightBody.LastHit = Npc.ID;
                    target.FightBody.Npc.DieCause = string.Format(TFMgr.Get("被{0}击杀"), Npc.GetName());
                    target.FightBody.Npc.PropertyMgr.BodyData.Kill(null, false);
                    return;
                }
                FightSkillDef def = FightMgr.Instance.GetSkillDef(NormalAttack);
                FightMgr.Instance.MeleeDamage(target.FightBody, Npc, def);
                // The cooldown never drops below 0.5 s, e.g. a skill CD of 0.3 gives 0.5. Without
                // a normal-attack def it is 1 s.
                m_fAttackCD = def != null ? Mathf.Max(0.5f, FightMgr.Instance.GetSkillCD(def, Npc)) : 1f;
            }
        }

        //吟唱：等待的技能开始吟唱,吟唱时间到了放出(渡劫时由渡劫Toil处理)
        private void StepCast(float dt)
        {
            Npc npc = Npc;
            if (npc == null || npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_THUNDERING))
            {
                return;
            }
            // A waiting cast is promoted only when nothing is being cast; its ling and cooldown
            // are paid at this moment.
            if (Casting == null && WaitCast != null)
            {
                Casting = WaitCast;
                WaitCast = null;
                m_fCastTime = FightMgr.Instance.GetSkillCastTime(Casting.Skill, npc);
                CostSkillLing(Casting.Skill);
            }
            if (Casting == null)
            {
                return;
            }
            m_fCastTime -= dt;
            if (m_fCastTime > 0f)
            {
                return;
            }
            // Released once the cast time reaches 0 or below, then Casting is cleared so the next
            // WaitCast can start.
            ToilSkillCast.Cast(npc);
            Casting = null;
        }

        //自动选一个冷却好,灵气够的技能
        private void AutoCastSkill(Thing target)
        {
            Npc npc = Npc;
            if (npc == null)
            {
                return;
            }
            // Takes the first qualifying skill in dictionary order and queues at most one per
            // call.
            foreach (var kv in Skills)
            {
                FightSkillDef def = FightMgr.Instance.GetSkillDef(kv.Key);
                if (def == null || !SkillReady(kv.Key))
                {
                    continue;
                }
                if (def.LingCost * npc.GetProperty("NpcFight_SpellLingCostAddP") > npc.LingV)
                {
                    continue;
                }
                // Skills aimed at friendly targets are cast on this body itself, and all others on
                // the current target.
                Thing t = def.TargetCamp == g_emFightSkillTargetTeam.Friendly ? BindThing : target;
                CastSkill(kv.Key, t, t.Key);
                return;
            }
        }

        //警戒范围内最近的敌人(进攻者打上门来,找整张地图)
        private Thing FindEnemy()
        {
            Thing best = null;
            // Attackers search the whole map. Others search only within WarningRange, and the
            // radius shrinks to the nearest hit so far for later camps.
            float bestdis = IsAttacker ? float.MaxValue : WarningRange;
            Vector3 pos = BindThing.ViewPos;
            // Walks the camp enum values from Player through Enemy inclusive, skipping non-hostile
            // camps.
            for (g_emFightCamp camp = g_emFightCamp.Player; camp <= g_emFightCamp.Enemy; camp++)
            {
                if (!IsEnemyCamp(Camp, camp))
                {
                    continue;
                }
                foreach (var body in FightMgr.Instance.GetFightBodyByRadius(camp, pos, bestdis))
                {
                    if (!body.FB_IsVaild(Npc))
                    {
                        continue;
                    }
                    float dis = Vector3.Distance(pos, body.BindThing.ViewPos);
                    // With <=, of bodies at equal distance the one found last wins.
                    if (dis <= bestdis)
                    {
                        bestdis = dis;
                        best = body.BindThing;
                    }
                }
            }
            return best;
        }

        #region IFaBaoTarget
        public int FB_Key
        {
            get { return BindThing != null ? BindThing.Key : 0; }
        }

        public Vector3 FB_TargetPos
        {
            get { return BindThing != null ? BindThing.ViewPos : Vector3.zero; }
        }

        public float FB_TargetHeight
        {
            // Fixed aim height above the bound thing's position.
            get { return 0.5f; }
        }

        public float FB_TargetAng
        {
            get { return 0f; }
        }

        public g_emFaBaoTargetType FB_Type
        {
            get { return g_emFaBaoTargetType.FightBody; }
        }

        public int FB_LockCount { get; set; }

        public int FB_ID
        {
            get { return BindThing != null ? BindThing.ID : 0; }
        }

        //可以被from攻击
        public bool FB_IsVaild(Npc from = null, bool checkmod = true)
        {
            Thing t = BindThing;
            if (t == null || !t.IsValid || !t.AtG || t.IsDeath)
            {
                return false;
            }
            //倒地的不再是对手,要击杀由JobKill去做(倒地了才下令击杀的除外,见SetTarget)
            if (IsDown && (from == null || from.KillNpc != t.ID))
            {
                return false;
            }
            // Hidden NPCs, or those flagged to hide from fights, can't be attacked while checkmod
            // is true.
            if (checkmod && Npc != null && (Npc.IsHide || Npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_FIGHTHIDE)))
            {
                return false;
            }
            // A thing can't be attacked by itself.
            return from == null || from != t;
        }

        //被法宝击中
        public bool FB_BeHit(FabaoBase fabao)
        {
            if (!FB_IsVaild(fabao.Owner))
            {
                return false;
            }
            //练功时只是演练
            if (fabao.Mode == g_emFaBaoMode.Practice)
            {
                return true;
            }
            Npc from = fabao.Owner;
            // When ReduceDamage reports false, the hit counts as missed and no extra damage is
            // rolled.
            if (!BindThing.ReduceDamage(fabao.GetAttackPower(), from, fabao.FromItem.ElementKind))
            {
                return false;
            }
            if (Npc != null)
            {
                // Only NPCs take the extra random damage pack. Its source is labelled with the
                // owner's name and the item name when there is an owner.
                GameDefine.RandomDamage(Npc, FightMgr.Instance.GetFightDamages_Fabao(), 1f, from != null ? string.Format(TFMgr.Get("{0}的{1}"), from.GetName(), fabao.FromItem.GetName()) : fabao.FromItem.GetName(), true);
            }
            return true;
        }
        #endregion
    }
}
