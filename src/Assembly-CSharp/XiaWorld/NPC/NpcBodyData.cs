/*
 * Keeps an NPC's body as a tree of parts, each holding damages whose Progress lowers that part's
 * integrity and adds pain. Integrity and pain feed the health value, body functions, death checks
 * and the Dying, Coma and Downed states. Init builds the parts from a BodyDef and AfterLoad
 * relinks saved parts; both must run before anything else, since def, Parent, Childs, Owner, Mgr
 * and the name map are not saved. Adding damage, cutting parts and Step all end in CheckHealth,
 * which may call Kill. Kill postpones death while the NPC is exploring and hidden, and
 * CheckWaitDie later replays it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 身体: 部位树(BodyDef)以及每个部位上的伤病
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class NpcBodyData
    {
        /// <summary>
        /// Only Name, Removed and Damages are saved; def, Parent, Childs and Owner are filled in
        /// again by Link.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class NpcBodyPart
        {
            [JsonProperty] public string Name;
            [JsonProperty] public bool Removed;
            [JsonProperty] public List<NpcDamage> Damages = new List<NpcDamage>();

            public BodyDef.PartDef def;
            public NpcBodyPart Parent;
            public List<NpcBodyPart> Childs = new List<NpcBodyPart>();
            public Npc Owner;

            public bool IsRemoved
            {
                // Removal is inherited, so cutting a part makes its whole subtree count as removed
                // without setting each child's Removed flag.
                get { return Removed || (Parent != null && Parent.IsRemoved); }
            }

            // 完整度 0~1
            public float Integrity
            {
                get
                {
                    if (IsRemoved)
                        return 0f;
                    // Each damage subtracts Progress times its def's Damage. For example, damages
                    // (0.5, 0.6) and (1, 0.3) give 1 - 0.3 - 0.3 = 0.4, and the result is then
                    // clamped to 0..1.
                    float v = 1f;
                    foreach (var d in Damages)
                        v -= d.Progress * d.def.Damage;
                    return Mathf.Clamp(v, 0f, 1f);
                }
            }

            public float Pain
            {
                get
                {
                    // Pain is not clamped and is not zeroed for removed parts; CutPart clears the
                    // damages instead.
                    float v = 0f;
                    foreach (var d in Damages)
                        v += d.Progress * d.def.Pain;
                    return v;
                }
            }
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class NpcDamage
        {
            [JsonProperty] public int ID;
            [JsonProperty] public string Name;
            [JsonProperty] public float Progress;           // 程度 0~1
            [JsonProperty] public float Treat;              // 治疗效果
            [JsonProperty] public float TreatDuration;      // 治疗剩余时间(秒)
            [JsonProperty] public string From;

            /// <summary>
            /// def and Part are not saved and are set again by Link or AddDamage.
            /// </summary>
            public NpcDamageDef def;
            public NpcBodyPart Part;
        }

        /// <summary>
        /// Next damage ID. It is saved, so IDs from later damages never repeat ones made before a
        /// load.
        /// </summary>
        [JsonProperty] private int MID = 1;
        [JsonProperty] private List<NpcBodyPart> Parts = new List<NpcBodyPart>();
        [JsonProperty] public bool Dead { get; private set; }
        /// <summary>
        /// Holds a postponed death together with its reason until CheckWaitDie runs.
        /// </summary>
        [JsonProperty] private bool WaitDie;
        [JsonProperty] private string WaitDieReason;

        private NpcPropertyMgr Mgr;
        /// <summary>
        /// Name lookup for GetPart, rebuilt only by Link.
        /// </summary>
        private Dictionary<string, NpcBodyPart> m_mapParts = new Dictionary<string, NpcBodyPart>();

        private Npc me
        {
            // Needs Mgr, so it fails until Init or AfterLoad has run.
            get { return Mgr.me; }
        }

        /// <summary>
        /// 按种族的身体定义建立部位
        /// </summary>
        public void Init(NpcPropertyMgr mgr, string body)
        {
            Mgr = mgr;
            // Any existing parts and their damages are discarded.
            Parts.Clear();
            BodyDef def = NpcMgr.Instance.GetBodyDef(body);
            if (def.Parts != null)
            {
                foreach (var pdef in def.Parts)
                {
                    Parts.Add(new NpcBodyPart() { Name = pdef.Name });
                }
            }
            Link(def);
        }

        public void AfterLoad(NpcPropertyMgr mgr, string body)
        {
            Mgr = mgr;
            if (Parts == null)
                Parts = new List<NpcBodyPart>();
            // Relinks the saved parts against the current body definition.
            Link(NpcMgr.Instance.GetBodyDef(body));
        }

        private void Link(BodyDef def)
        {
            m_mapParts.Clear();
            Dictionary<string, BodyDef.PartDef> defs = new Dictionary<string, BodyDef.PartDef>();
            if (def.Parts != null)
            {
                foreach (var pdef in def.Parts)
                    defs[pdef.Name] = pdef;
            }
            // Saved parts whose names are no longer in the definition are dropped together with
            // their damages.
            Parts.RemoveAll(p => !defs.ContainsKey(p.Name));
            foreach (var part in Parts)
            {
                // The indexer cannot miss here, because RemoveAll above kept only names found in
                // defs.
                part.def = defs[part.Name];
                part.Owner = me;
                part.Parent = null;
                // Parent and Childs are reset so that linking again does not add a child twice.
                part.Childs.Clear();
                // If two parts share a name, the later one wins the map entry.
                m_mapParts[part.Name] = part;
            }
            // A second pass is needed because a parent may come after its child in Parts.
            foreach (var part in Parts)
            {
                // When TryGetValue fails it writes null into part.Parent, so a part with an
                // unknown parent becomes a root.
                if (!string.IsNullOrEmpty(part.def.Parent) && m_mapParts.TryGetValue(part.def.Parent, out part.Parent))
                    part.Parent.Childs.Add(part);
                foreach (var d in part.Damages)
                {
                    d.Part = part;
                    d.def = NpcMgr.Instance.GetDamageDef(d.Name);
                }
            }
        }

        public NpcBodyPart GetPart(string name)
        {
            NpcBodyPart part = null;
            // Unknown names give null.
            m_mapParts.TryGetValue(name, out part);
            return part;
        }

        /// <summary>
        /// 健康度 0~1,各部位完整度按权重平均
        /// </summary>
        public float HealthValue
        {
            get
            {
                if (Dead)
                    return 0f;
                // Weighted mean of integrity. For example, weights 3 and 1 with integrities 1 and
                // 0.2 give (3 + 0.2) / 4 = 0.8.
                float tol = 0f, w = 0f;
                foreach (var part in Parts)
                {
                    tol += part.Integrity * part.def.Weight;
                    w += part.def.Weight;
                }
                // With no parts or zero total weight the body counts as fully healthy.
                if (w <= 0f)
                    return 1f;
                return tol / w;
            }
        }

        public List<NpcBodyPart> DamageParts
        {
            get { return Parts.FindAll(p => p.Damages.Count > 0); }
        }

        public List<NpcBodyPart> RemovedParts
        {
            get { return Parts.FindAll(p => p.IsRemoved); }
        }

        /// <summary>
        /// 身体机能 1为健全, 疼痛为 1-疼痛
        /// </summary>
        public float GetFunction(g_emNpcBasePropertyType type)
        {
            if (type == g_emNpcBasePropertyType.Pain)
            {
                // Pain from every part is summed into one value: 0.3 + 0.4 gives 1 - 0.7 = 0.3,
                // and a sum above 1 gives 0.
                float pain = 0f;
                foreach (var part in Parts)
                    pain += part.Pain;
                return Mathf.Clamp(1f - pain, 0f, 1f);
            }
            // Other types take the mean integrity of the parts whose Function matches, weighted by
            // FunctionWeight; with none matching the result is 1.
            float tol = 0f, w = 0f;
            foreach (var part in Parts)
            {
                if (part.def.Function != type)
                    continue;
                tol += part.Integrity * part.def.FunctionWeight;
                w += part.def.FunctionWeight;
            }
            if (w <= 0f)
                return 1f;
            return tol / w;
        }

        public NpcBodyPart RandomPart(g_emBodyPartKind kind)
        {
            // Weighted random pick over parts that are not removed and match kind. For weights 2
            // and 3 the total is 5; a key of 4 drops to 2 after the first part and to -1 after the
            // second, so the second part is returned.
            float tol = 0f;
            foreach (var part in Parts)
            {
                if (!part.IsRemoved && (kind == g_emBodyPartKind.Any || part.def.Kind == kind))
                    tol += part.def.Weight;
            }
            if (tol <= 0f)
                return null;
            float key = World.RandomRange(0f, tol);
            NpcBodyPart last = null;
            foreach (var part in Parts)
            {
                if (part.IsRemoved || (kind != g_emBodyPartKind.Any && part.def.Kind != kind))
                    continue;
                last = part;
                key -= part.def.Weight;
                if (key <= 0f)
                    return part;
            }
            // Falls back to the last eligible part when float rounding leaves key slightly above
            // zero.
            return last;
        }

        public NpcDamage RandomDamage(float p, string name, g_emBodyPartKind kind)
        {
            NpcBodyPart part = RandomPart(kind);
            if (part == null)
                return null;
            // Random damage always asks for a mood.
            return AddDamage(part, name, p, true);
        }

        public NpcDamage AddDamage(string partname, string name, float p = 1f, bool makemood = false, bool fight = false, float treat = 0f, float treatduration = 0f)
        {
            NpcBodyPart part = GetPart(partname);
            if (part == null)
            {
                // An unknown part name only logs a warning and returns null.
                KLog.Warn("Npc " + me.GetName() + " has no body part " + partname);
                return null;
            }
            return AddDamage(part, name, p, makemood, fight, treat, treatduration);
        }

        public NpcDamage AddDamage(NpcBodyPart part, string name, float p = 1f, bool makemood = false, bool fight = false, float treat = 0f, float treatduration = 0f)
        {
            // Returns null with no event when the body is dead or the part is missing or removed.
            if (Dead || part == null || part.IsRemoved)
                return null;
            // A repeat damage of the same name on one part stacks into the existing entry instead
            // of adding another.
            NpcDamage damage = part.Damages.Find(d => d.Name == name);
            if (damage == null)
            {
                damage = new NpcDamage();
                damage.ID = MID++;
                damage.Name = name;
                damage.def = NpcMgr.Instance.GetDamageDef(name);
                damage.Part = part;
                part.Damages.Add(damage);
            }
            // p is added and the total clamped, so a negative p lessens the damage.
            damage.Progress = Mathf.Clamp(damage.Progress + p, 0f, 1f);
            // Treatment values are only replaced when a positive duration is given.
            if (treatduration > 0f)
            {
                damage.Treat = treat;
                damage.TreatDuration = treatduration;
            }
            if (makemood && !string.IsNullOrEmpty(damage.def.Mood))
            {
                me.AddMood(damage.def.Mood, part.def.DisplayName);
            }
            // A part at zero integrity is cut only in a fight; otherwise the health check decides
            // on death.
            if (part.Integrity <= 0f && fight)
            {
                // 战斗中部位损毁即断离
                CutPart(part, true, damage.def.DisplayName);
            }
            else
            {
                CheckHealth(damage.def.DisplayName);
            }
            // The event fires even when the damage has just killed the NPC.
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, me);
            return damage;
        }

        public NpcDamage GetDamage(int id)
        {
            foreach (var part in Parts)
            {
                foreach (var d in part.Damages)
                {
                    if (d.ID == id)
                        return d;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets an absolute progress; it neither removes the damage at 0 nor checks health.
        /// </summary>
        public void UpdateDamageP(NpcDamage damage, float p)
        {
            damage.Progress = Mathf.Clamp(p, 0f, 1f);
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, me);
        }

        public void RemoveDamage(NpcDamage damage)
        {
            // No health check follows the removal.
            damage.Part.Damages.Remove(damage);
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, me);
        }

        /// <summary>
        /// 丹药的恢复作用于对应标签的伤病
        /// </summary>
        public void AddElixir(ThingDef item, float scale)
        {
            var elixir = item.Item.Elixir;
            foreach (var part in Parts)
            {
                foreach (var d in part.Damages)
                {
                    if (!elixir.RecoveryLable.Contains(d.def.DamageLable))
                        continue;
                    // Treatment is only raised, never lowered. The duration is RecoveryDuration ×
                    // 600 × scale, so 2 × 600 × 0.5 gives 600.
                    d.Treat = Mathf.Max(d.Treat, elixir.RecoveryValue * scale);
                    d.TreatDuration = Mathf.Max(d.TreatDuration, elixir.RecoveryDuration * 600f * scale);
                }
            }
        }

        /// <summary>
        /// 断离部位(连同子部位)
        /// </summary>
        public void CutPart(NpcBodyPart part, bool checkdeath = true, string from = null)
        {
            // A part already removed, directly or through an ancestor, is left alone.
            if (part == null || part.IsRemoved)
                return;
            part.Removed = true;
            // Only this part's flag is set, while damages are cleared down the whole subtree.
            ClearDamages(part);
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, me);
            if (checkdeath)
            {
                CheckHealth(from);
            }
        }

        private void ClearDamages(NpcBodyPart part)
        {
            part.Damages.Clear();
            foreach (var child in part.Childs)
            {
                ClearDamages(child);
            }
        }

        public void RevivePart(NpcBodyPart part)
        {
            // Clears the flag and the damages through the whole subtree.
            part.Removed = false;
            part.Damages.Clear();
            foreach (var child in part.Childs)
            {
                RevivePart(child);
            }
        }

        /// <summary>
        /// 铸体: 重塑断离的部位
        /// </summary>
        public void BuildBody()
        {
            foreach (var part in RemovedParts)
            {
                // RemovedParts also lists children removed through their parent; only parts
                // flagged themselves are revived, and reviving recurses into their children.
                // Meridian parts stay removed.
                if (part.Removed && part.def.Kind != g_emBodyPartKind.Meridian)
                    RevivePart(part);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.NpcHealthChanged, me);
        }

        /// <summary>
        /// 化为傀儡/尸体复生: 身体完整, 不再有伤病
        /// </summary>
        public void Revive2PuppetBody()
        {
            // Clears death, the waiting flag and every part's damages; unlike Reborn it keeps
            // WaitDieReason.
            Dead = false;
            WaitDie = false;
            foreach (var part in Parts)
            {
                part.Removed = false;
                part.Damages.Clear();
            }
        }

        public void Kill(string reason = null, bool god = false)
        {
            if (Dead)
                return;
            // While the NPC is exploring and hidden, death is stored and replayed by CheckWaitDie.
            if (me.HasSpecialFlag(g_emNpcSpecailFlag.MapExploring) && me.IsHide)
            {
                // 历练中, 回来时再死
                WaitDie = true;
                WaitDieReason = reason;
                return;
            }
            Dead = true;
            // The first recorded cause is kept and later reasons do not overwrite it.
            if (!string.IsNullOrEmpty(reason) && string.IsNullOrEmpty(me.DieCause))
            {
                me.DieCause = reason;
            }
            me.DoDeath(god);
        }

        public void CheckWaitDie()
        {
            if (!WaitDie)
                return;
            // The flag is cleared before Kill, so Kill may set it again if the NPC is still away.
            WaitDie = false;
            Kill(WaitDieReason, false);
        }

        public void Reborn()
        {
            Dead = false;
            WaitDie = false;
            WaitDieReason = null;
            foreach (var part in Parts)
            {
                part.Removed = false;
                part.Damages.Clear();
            }
        }

        private void CheckHealth(string reason)
        {
            // Puppets and dead bodies never die from their wounds.
            if (Dead || me.IsPuppet)
                return;
            foreach (var part in Parts)
            {
                // A vital part at zero integrity kills at once; a removed part also has integrity
                // 0. The reason falls back to the part's DisplayName.
                if (part.def.Vital > 0 && part.Integrity <= 0f)
                {
                    Kill(string.IsNullOrEmpty(reason) ? part.def.DisplayName : reason);
                    return;
                }
            }
            if (HealthValue <= 0f)
            {
                Kill(reason);
            }
        }

        private void UpdateHealthState()
        {
            float health = HealthValue;
            // Each state is set or cleared every call: Dying below 0.15 health, Coma below 0.1
            // consciousness, Downed below 0.15 movement.
            SetHealthState(g_emNpcHealthState.Dying, health < 0.15f);
            SetHealthState(g_emNpcHealthState.Coma, GetFunction(g_emNpcBasePropertyType.Consciousness) < 0.1f);
            SetHealthState(g_emNpcHealthState.Downed, GetFunction(g_emNpcBasePropertyType.Movement) < 0.15f);
        }

        private void SetHealthState(g_emNpcHealthState state, bool on)
        {
            if (on)
                me.AddHealthState(state);
            else
                me.RemoveHealthState(state);
        }

        /// <summary>
        /// Reused buffer, because damages cannot be removed from the list while the foreach is
        /// walking it.
        /// </summary>
        private List<NpcDamage> lisRemove = new List<NpcDamage>();

        /// <summary>
        /// 伤病自愈, 治疗中的伤病恢复更快, 治疗过期
        /// </summary>
        public void Step(float dt)
        {
            if (Dead)
                return;
            bool changed = false;
            foreach (var part in Parts)
            {
                foreach (var d in part.Damages)
                {
                    float old = d.Progress;
                    // Under treatment the duration counts down and progress falls by HealSpeed ×
                    // (1 + Treat × TreatConstant) × dt; HealSpeed 0.01, Treat 2, TreatConstant 0.5
                    // and dt 1 give 0.02. Without treatment, progress moves by Deteriorate -
                    // HealSpeed and can grow.
                    if (d.TreatDuration > 0f)
                    {
                        d.TreatDuration = Mathf.Max(0f, d.TreatDuration - dt);
                        d.Progress -= d.def.HealSpeed * (1f + d.Treat * d.def.TreatConstant) * dt;
                    }
                    else
                    {
                        d.Progress += (d.def.Deteriorate - d.def.HealSpeed) * dt;
                    }
                    d.Progress = Mathf.Clamp(d.Progress, 0f, 1f);
                    // Damages that have healed to 0 are collected for removal.
                    if (d.Progress <= 0f)
                        lisRemove.Add(d);
                    if (d.Progress != old)
                        changed = true;
                }
            }
            foreach (var d in lisRemove)
            {
                d.Part.Damages.Remove(d);
            }
            lisRemove.Clear();
            // Death is checked only if some progress actually changed.
            if (changed)
            {
                CheckHealth(null);
            }
            if (!Dead && !me.IsPuppet)
            {
                UpdateHealthState();
            }
            if (!Dead && me.IsPlayerThing)
            {
                // 待医治的伤病与不能行动的人, 留下命令等别人来医治/抬上床
                if (Parts.Exists(p => p.Damages.Exists(d => d.def.TreatConstant != 0f && d.TreatDuration <= 0f)))
                    me.AddCommandIfNotExist("TreatHim");
                // MoveToBed stays while a disabling state holds, and it is dropped only once no
                // part has damage.
                if (me.CheckHealthState(g_emNpcHealthState.Downed | g_emNpcHealthState.Coma | g_emNpcHealthState.Dying))
                    me.AddCommandIfNotExist("MoveToBed");
                else if (DamageParts.Count == 0)
                    me.RemoveCommand("MoveToBed");
            }
        }
    }
}
