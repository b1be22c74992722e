/*
 * Models a flying treasure weapon, or a tribulation cloud, driven by its source item's ling. For a
 * weapon, Step runs a state machine: Idle follows the owner, WaitAtk and Atk chase and strike,
 * KnockBack waits out the cooldown, and Back returns and is destroyed on arrival. A cloud hovers
 * over its owner and, after BeginJieCloud, strikes the owner every interval until its ling runs
 * out. Only IDs, position and flags are saved, so AfterLoad must restore the item, owner and
 * target. Via IFaBaoTarget, other fabao can also target it.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 飞出的法宝：由物品(FromItem)的法宝属性驱动,飞向目标攻击,灵气耗尽或被召回时飞回主人后消失。
    /// 劫云也是一种法宝：停在渡劫者头顶,开始后不断降下天雷,灵气(劫云灵气)耗尽即渡劫结束
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FabaoBase : IFaBaoTarget
    {
        /// <summary>
        /// These are the cloud's height above its owner and the seconds between strikes.
        /// </summary>
        public const float JIECLOUD_HEIGHT = 3f;
        public const float JIECLOUD_INTERVAL = 3f;

        [JsonProperty]
        public int ID { get; private set; }

        [JsonProperty]
        public g_emFaBaoMode Mode { get; private set; }

        [JsonProperty]
        public g_emFaBaoState State { get; private set; }

        [JsonProperty]
        public bool IsJieCloud { get; private set; }

        [JsonProperty]
        public bool IsVaild { get; private set; }

        //劫云的总灵气(天雷总伤害),小于0为未定
        [JsonProperty]
        public float CloudDamage = -1f;

        //劫云聚集进度
        [JsonProperty]
        public float CloudP { get; private set; }

        /// <summary>
        /// A cloud strikes only after BeginJieCloud; before that it just follows its owner.
        /// </summary>
        [JsonProperty]
        private bool m_bCloudBegin;

        [JsonProperty]
        private int m_nItemID;

        [JsonProperty]
        private int m_nOwnerID;

        /// <summary>
        /// The target is saved as an ID plus a flag: a fabao is looked up in FabaoMgr, and a
        /// thing's FightBody is used otherwise.
        /// </summary>
        [JsonProperty]
        private int m_nTargetID;

        [JsonProperty]
        private bool m_bTargetFabao;

        [JsonProperty]
        private float m_fX;

        [JsonProperty]
        private float m_fY;

        /// <summary>
        /// One shared cooldown serves as the attack interval, the knock-back wait and, for clouds,
        /// the time left to the next strike.
        /// </summary>
        [JsonProperty]
        private float m_fCD;

        public ItemThing FromItem { get; private set; }

        public Npc Owner { get; private set; }

        public IFaBaoTarget Target { get; private set; }

        public Vector3 Pos
        {
            // Only x and y are stored, so Pos always has z = 0.
            get { return new Vector3(m_fX, m_fY, 0f); }
            private set
            {
                m_fX = value.x;
                m_fY = value.y;
            }
        }

        //法宝剩余灵气(即物品的灵气)
        public float Ling
        {
            get { return FromItem != null ? FromItem.LingV : 0f; }
        }

        #region IFaBaoTarget
        public int FB_Key
        {
            get { return GridMgr.Inst.Postion2Key(Pos, false); }
        }

        public Vector3 FB_TargetPos
        {
            get { return Pos; }
        }

        public float FB_TargetHeight
        {
            get { return 0f; }
        }

        public float FB_TargetAng
        {
            get { return 0f; }
        }

        public g_emFaBaoTargetType FB_Type
        {
            get { return g_emFaBaoTargetType.FaBao; }
        }

        public int FB_LockCount { get; set; }

        public int FB_ID
        {
            get { return ID; }
        }

        public bool FB_IsVaild(Npc from, bool checkmod = true)
        {
            // A cloud is a valid target for anyone, while a normal fabao is not a valid target for
            // its own owner.
            return IsVaild && (IsJieCloud || from == null || from != Owner);
        }

        public bool FB_BeHit(FabaoBase fabao)
        {
            if (!IsVaild)
            {
                return false;
            }
            // The damage taken is the attacker's GetAttackPower, subtracted from this fabao's
            // ling.
            BeHit(fabao.GetAttackPower());
            return true;
        }
        #endregion

        /// <summary>
        /// A parameterless constructor for deserialization; AfterLoad fills in the references.
        /// </summary>
        public FabaoBase()
        {
        }

        public FabaoBase(int id, ItemThing item, Npc owner, g_emFaBaoMode mode, Vector3 pos, bool jiecloud)
        {
            ID = id;
            FromItem = item;
            Owner = owner;
            Mode = mode;
            IsJieCloud = jiecloud;
            IsVaild = true;
            State = g_emFaBaoState.Idle;
            m_nItemID = item.ID;
            m_nOwnerID = owner != null ? owner.ID : 0;
            Pos = pos;
            // Marks the source item as fighting; Destroy clears the flag again.
            if (item.Fabao != null)
            {
                item.Fabao.IsFighting = true;
            }
        }

        //读档后找回物品,主人与目标
        public void AfterLoad()
        {
            FromItem = ThingMgr.Instance.FindThingByID(m_nItemID) as ItemThing;
            Owner = ThingMgr.Instance.FindThingByID(m_nOwnerID) as Npc;
            if (m_bTargetFabao)
            {
                Target = FightMgr.Instance.FabaoMgr.GetFaBao(m_nTargetID);
            }
            else
            {
                Thing t = m_nTargetID > 0 ? ThingMgr.Instance.FindThingByID(m_nTargetID) : null;
                Target = t != null ? t.FightBody : null;
            }
            // Without its item, the fabao becomes invalid. A missing owner is tolerated here, but
            // Step destroys non-cloud fabao without one.
            if (FromItem == null)
            {
                IsVaild = false;
                return;
            }
            if (FromItem.Fabao != null)
            {
                FromItem.Fabao.IsFighting = true;
            }
        }

        public void AddLing(float v)
        {
            if (FromItem != null)
            {
                FromItem.AddLing(v);
            }
        }

        public void SetTarget(IFaBaoTarget target)
        {
            Target = target;
            m_nTargetID = target != null ? target.FB_ID : 0;
            m_bTargetFabao = target != null && target.FB_Type == g_emFaBaoTargetType.FaBao;
            // Setting a target switches to WaitAtk, except while flying back, so a recall is not
            // undone.
            if (target != null && State != g_emFaBaoState.Back)
            {
                State = g_emFaBaoState.WaitAtk;
            }
        }

        //召回：立即消失,或飞回主人身边后消失
        public void Recall(bool immediately)
        {
            // With no valid owner on the ground to fly back to, a recall destroys the fabao at
            // once.
            if (immediately || Owner == null || !Owner.IsValid || !Owner.AtG)
            {
                Destroy();
                return;
            }
            State = g_emFaBaoState.Back;
            Target = null;
            m_nTargetID = 0;
        }

        public void SetJieCloudProgress(float p)
        {
            CloudP = Mathf.Clamp01(p);
        }

        public void BeginJieCloud()
        {
            m_bCloudBegin = true;
            CloudP = 1f;
            m_fCD = JIECLOUD_INTERVAL;
        }

        //劫云散去,劫云物品随之消失
        public void CloudKillSelf()
        {
            m_bCloudBegin = false;
            Destroy();
            // For a cloud, its item is also removed from the world; a normal fabao only has its
            // item's IsFighting flag cleared through Destroy.
            if (IsJieCloud && FromItem != null && FromItem.IsValid)
            {
                ThingMgr.Instance.RemoveThing(FromItem);
            }
        }

        //被技能等击中,劫云失去灵气,灵气散尽即消散
        public void BeHit(float v)
        {
            // Only clouds dissolve from damage. A normal fabao's ling can drop to 0 here, and
            // StepAttack then recalls it outside Practice mode.
            AddLing(-v);
            if (IsJieCloud && Ling <= 0f)
            {
                CloudKillSelf();
            }
        }

        public void Destroy()
        {
            // A second call does nothing, so the item's flag is cleared only once.
            if (!IsVaild)
            {
                return;
            }
            IsVaild = false;
            State = g_emFaBaoState.None;
            if (FromItem != null && FromItem.Fabao != null)
            {
                FromItem.Fabao.IsFighting = false;
            }
        }

        public void Step(float dt)
        {
            if (!IsVaild)
            {
                return;
            }
            // A missing item ends any fabao; a missing, invalid or dead owner ends only non-cloud
            // ones.
            if (FromItem == null || (!IsJieCloud && (Owner == null || !Owner.IsValid || Owner.IsDeath)))
            {
                Destroy();
                return;
            }
            if (IsJieCloud)
            {
                StepJieCloud(dt);
                return;
            }
            // The cooldown counts down in every state.
            if (m_fCD > 0f)
            {
                m_fCD -= dt;
            }
            switch (State)
            {
                case g_emFaBaoState.Idle:
                    Fly2(Owner.ViewPos + Vector3.up, dt);
                    break;
                case g_emFaBaoState.WaitAtk:
                case g_emFaBaoState.Atk:
                    StepAttack(dt);
                    break;
                case g_emFaBaoState.KnockBack:
                    // After a knock-back, attacks resume only once the cooldown has run out.
                    if (m_fCD <= 0f)
                    {
                        State = g_emFaBaoState.WaitAtk;
                    }
                    break;
                case g_emFaBaoState.Back:
                    // Back flies to the owner's view position and is destroyed once within 0.3 of
                    // it.
                    if (Fly2(Owner.ViewPos, dt))
                    {
                        Destroy();
                    }
                    break;
            }
        }

        private void StepAttack(float dt)
        {
            if (Target == null || !Target.FB_IsVaild(Owner))
            {
                //主人还在战斗就换个目标
                FightBody body = Owner.FightBody;
                // Practice mode never picks a new target. Otherwise the owner's current fight
                // target is taken if it is valid; failing that, the fabao is recalled.
                if (Mode != g_emFaBaoMode.Practice && body != null && body.Target != null && body.Target.FightBody != null && body.Target.FightBody.FB_IsVaild(Owner))
                {
                    SetTarget(body.Target.FightBody);
                }
                else
                {
                    Recall(false);
                }
                return;
            }
            // In Practice mode, ling is neither checked nor spent.
            if (Mode != g_emFaBaoMode.Practice && Ling <= 0f)
            {
                Recall(false);
                return;
            }
            State = g_emFaBaoState.Atk;
            // A hit needs both arrival (within 0.3) and an expired cooldown; meanwhile the fabao
            // keeps chasing a moving target.
            if (!Fly2(Target.FB_TargetPos, dt) || m_fCD > 0f)
            {
                return;
            }
            if (Target.FB_BeHit(this) && Mode != g_emFaBaoMode.Practice)
            {
                // Each landed hit costs a tenth of the attack power in ling, e.g. power 50 costs
                // 5.
                AddLing(-GetAttackPower() * 0.1f);
            }
            // The next attack waits AttackRate seconds, at least 0.1, or 1 when the item has no
            // fabao data.
            m_fCD = Mathf.Max(0.1f, FromItem.Fabao != null ? FromItem.Fabao.GetProperty(g_emFaBaoP.AttackRate) : 1f);
            //击中后弹开,等攻击间隔过去再攻击
            Pos = Pos + new Vector3(World.RandomRange(-1f, 1f), 1f, 0f);
            State = g_emFaBaoState.KnockBack;
        }

        private void StepJieCloud(float dt)
        {
            if (Owner != null && Owner.IsValid)
            {
                // A cloud stays JIECLOUD_HEIGHT (3) above its owner while the owner is valid, even
                // before striking starts.
                Pos = Owner.ViewPos + Vector3.up * JIECLOUD_HEIGHT;
            }
            if (!m_bCloudBegin || Owner == null)
            {
                return;
            }
            if (Owner.IsDeath || !Owner.IsValid)
            {
                CloudKillSelf();
                return;
            }
            m_fCD -= dt;
            if (m_fCD > 0f)
            {
                return;
            }
            m_fCD = JIECLOUD_INTERVAL;
            //降下天雷：每次放出总灵气的一成
            float total = CloudDamage > 0f ? CloudDamage : Ling;
            // Each strike releases a tenth of CloudDamage, or of the current ling if CloudDamage
            // is unset, at least 1 and at most what is left. E.g. CloudDamage 100 with ling 100
            // gives ten strikes of 10, one every 3 seconds.
            float v = Mathf.Min(Ling, Mathf.Max(1f, total * 0.1f));
            AddLing(-v);
            // The strike damages the owner with the item's element kind, and the cloud dissolves
            // once its ling reaches 0.
            Owner.ReduceDamage(v, null, FromItem.ElementKind);
            if (Ling <= 0f)
            {
                CloudKillSelf();
            }
        }

        //法宝威力
        public float GetAttackPower()
        {
            float v = FromItem.Fabao != null ? FromItem.Fabao.GetProperty(g_emFaBaoP.AttackPower) : 0f;
            if (Owner != null)
            {
                // The owner's NpcFight_FabaoPowerAddP adds a fraction: power 40 with 0.25 gives
                // 50.
                v *= 1f + Owner.GetProperty("NpcFight_FabaoPowerAddP");
            }
            return v;
        }

        //飞向目标点,到达返回true
        private bool Fly2(Vector3 to, float dt)
        {
            // Speed is FlySpeed (8 without fabao data), raised by the owner's
            // NpcFight_FabaoFlySpeedAddP, and never below 0.1 per second.
            float speed = FromItem.Fabao != null ? FromItem.Fabao.GetProperty(g_emFaBaoP.FlySpeed) : 8f;
            if (Owner != null)
            {
                speed *= 1f + Owner.GetProperty("NpcFight_FabaoFlySpeedAddP");
            }
            // The target is flattened to z = 0 to match Pos, so arrival (within 0.3) is measured
            // in x and y.
            to.z = 0f;
            Pos = Vector3.MoveTowards(Pos, to, Mathf.Max(0.1f, speed) * dt);
            return Vector3.Distance(Pos, to) <= 0.3f;
        }
    }
}
