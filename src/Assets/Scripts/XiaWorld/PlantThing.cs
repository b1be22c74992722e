/*
 * Simulates a plant or mineral on the map. Each OnStep derives a growth efficiency from the tile's
 * temperature, ling, fertility and the season. It then advances GrowProgress to 100, and after
 * that HarvestProgress to 100, moving PlantState from Growing through Riping to Riped. When
 * efficiency is zero for a reason other than season, plants that can wither lose health.
 * Harvesting and cutting drop items scaled by progress, then turn the plant into a stump, send it
 * back to ripening, or remove it. A PlantView is created lazily when drawn and refreshed on state
 * changes and at each tenth of growth.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 植物（含矿石）：按环境生长、成熟，可收获与砍伐，环境不合时凋零
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class PlantThing : Thing
    {
        [JsonProperty]
        public float GrowProgress { get; set; }
        [JsonProperty]
        public float HarvestProgress { get; set; }
        [JsonProperty]
        public g_emPlantState PlantState { get; private set; }
        /// <summary>
        /// When set, harvest and drop use the High item lists wherever those lists exist.
        /// </summary>
        [JsonProperty]
        public bool GlowPlant { get; set; }
        /// <summary>
        /// Time spent as a stump; it is serialized so removal timing survives save and load.
        /// </summary>
        [JsonProperty]
        private float m_fStumpTime;

        /// <summary>
        /// Reasons are combined with bitwise OR. They are not serialized and are recomputed on the
        /// next step.
        /// </summary>
        public g_emPlantWitherReason WitherReason { get; private set; }
        public float GrowEfficiency { get; private set; } = 1;
        public PlantView View { get; private set; }

        public PlantThing()
        {
        }

        public PlantThing(Map _map) : base(g_emThingType.Plant, _map)
        {
            GrowEfficiency = 1;
            PlantState = g_emPlantState.Growing;
        }

        public bool GrowDisable
        {
            // Mines, objects, and anything with no Plant data or a non-positive GrowAble never
            // grow. OnInit sets them to full progress when they are created.
            get { return def.GrowAble <= 0 || def.Plant == null || def.Plant.Kind == g_emPlantKind.Mine || def.Plant.Kind == g_emPlantKind.Object; }
        }

        public bool IsAlive
        {
            // Relies on the enum's declaration order: every state after Curing, and also Hide,
            // counts as not alive. This stops growth in OnStep.
            get { return PlantState <= g_emPlantState.Curing && PlantState != g_emPlantState.Hide; }
        }

        public bool IsRiped
        {
            get { return IsAlive && GrowProgress >= 100 && HarvestProgress >= 100; }
        }

        public int GrowProgresLevel
        {
            // Gives ten visual levels: GrowProgress 37 gives level 3, and 100 gives 10.
            get { return Mathf.Clamp(Mathf.FloorToInt(GrowProgress / 10), 0, 10); }
        }

        /// <summary>
        /// 一年中的休眠期（按天）
        /// </summary>
        public bool IsRest
        {
            get
            {
                if (def.Plant == null || def.Plant.RestBegin == def.Plant.RestEnd || world == null)
                {
                    return false;
                }
                // A RestBegin after RestEnd wraps across the year's end. With RestBegin 300 and
                // RestEnd 60, the plant rests from day 300 onward and on days before 60. Equal
                // ends mean the plant never rests.
                int d = world.YearDayCount;
                if (def.Plant.RestBegin < def.Plant.RestEnd)
                {
                    return d >= def.Plant.RestBegin && d < def.Plant.RestEnd;
                }
                return d >= def.Plant.RestBegin || d < def.Plant.RestEnd;
            }
        }

        public override bool IsHide
        {
            get { return base.IsHide || PlantState == g_emPlantState.Hide; }
        }

        public override Vector3 ViewPos
        {
            get
            {
                if (View != null)
                {
                    return View.transform.position;
                }
                return Pos;
            }
        }

        public override void OnInit(ThingDef def, bool load = false)
        {
            // Skipped on load so saved progress is not overwritten.
            if (!load)
            {
                GrowEfficiency = 1;
                if (GrowDisable)
                {
                    GrowProgress = 100;
                    HarvestProgress = 100;
                }
            }
        }

        /// <summary>
        /// 按温度、灵气、肥力算出生长效率，不合的项记为凋零原因
        /// </summary>
        private void UpdateEfficiency()
        {
            PlantData p = def.Plant;
            g_emPlantWitherReason reason = g_emPlantWitherReason.None;
            float eff = 1;
            float temp = map.GetTemperature(Key);
            // A bound equal to int.MinValue, or a max not above its min, disables the check. A
            // failed check sets eff to 0, but the remaining checks still run so every reason gets
            // recorded.
            if (p.TempMin != int.MinValue && p.TempMax != int.MinValue && p.TempMax > p.TempMin && (temp < p.TempMin || temp > p.TempMax))
            {
                reason |= g_emPlantWitherReason.Temperature;
                eff = 0;
            }
            float ling = map.GetLing(Key);
            if (p.LingMin != int.MinValue && p.LingMax != int.MinValue && p.LingMax > p.LingMin && (ling < p.LingMin || ling > p.LingMax))
            {
                reason |= g_emPlantWitherReason.Blockage;
                eff = 0;
            }
            float fer = map.GetFertility(Key);
            // Too little fertility zeroes growth and skips scaling. This is an else-if chain, so
            // the scaling below never runs after a soil failure.
            if (p.FertilityMin != float.MinValue && p.FertilityMin > 0 && fer < p.FertilityMin)
            {
                reason |= g_emPlantWitherReason.Soil;
                eff = 0;
            }
            else if (eff > 0 && p.FertilityMax != float.MinValue && p.FertilityMax > 0)
            {
                // Scales against FertilityMax within 0.2 to 2. With FertilityMax 50, fertility 25
                // gives 0.5, fertility 5 gives 0.2, and fertility 200 gives 2.
                eff *= Mathf.Clamp(fer / p.FertilityMax, 0.2f, 2f);
            }
            // The rest season halts growth, but OnStep masks it out of withering, so resting
            // plants only pause.
            if (IsRest)
            {
                reason |= g_emPlantWitherReason.Season;
                eff = 0;
            }
            WitherReason = reason;
            GrowEfficiency = eff;
        }

        protected override void OnStep(float dt)
        {
            if (!AtG || dt <= 0)
            {
                return;
            }
            if (PlantState == g_emPlantState.HarvestedDie)
            {
                //树桩慢慢消失
                m_fStumpTime += dt;
                // Stumps without NoDisappear are removed once their accumulated dt exceeds 1800.
                // Stumps return here before any growth logic runs.
                if (def.Plant.NoDisappear <= 0 && m_fStumpTime > 600 * 3)
                {
                    ThingMgr.Instance.RemoveThing(this);
                }
                return;
            }
            if (GrowDisable || !IsAlive)
            {
                return;
            }
            UpdateEfficiency();
            if (GrowEfficiency <= 0)
            {
                // Only non-season reasons harm the plant. It loses MaxHp/600 health per unit of
                // dt, so 600 of dt in bad conditions takes away a full MaxHp.
                if (def.Plant.WitherAble > 0 && (WitherReason & ~g_emPlantWitherReason.Season) != 0)
                {
                    AddHealth(-MaxHp * dt / 600f);
                }
                return;
            }
            int oldlevel = GrowProgresLevel;
            if (GrowProgress < 100)
            {
                // Progress is linear in dt. With GrowDays 2 and efficiency 1, each unit of dt adds
                // 100/1200, so growth completes after 1200; efficiency 0.5 doubles that time. A
                // non-positive day count is treated as 1.
                float days = def.Plant.GrowDays > 0 ? def.Plant.GrowDays : 1;
                GrowProgress = Mathf.Min(100, GrowProgress + dt / (days * 600f) * 100f * GrowEfficiency);
                if (GrowProgress >= 100)
                {
                    ChangeState(g_emPlantState.Riping);
                }
            }
            else if (HarvestProgress < 100)
            {
                // Harvest progress only starts once growth has reached 100, and it uses the same
                // linear rate based on HarvestDays.
                float days = def.Plant.HarvestDays > 0 ? def.Plant.HarvestDays : 1;
                HarvestProgress = Mathf.Min(100, HarvestProgress + dt / (days * 600f) * 100f * GrowEfficiency);
                if (HarvestProgress >= 100)
                {
                    ChangeState(g_emPlantState.Riped);
                }
            }
            // Size and texture are refreshed only when the growth level changes, not on every
            // step.
            if (oldlevel != GrowProgresLevel)
            {
                UpdateSize();
                UpdateTex();
            }
        }

        private void ChangeState(g_emPlantState state)
        {
            // A call with the current state returns early, so no redundant ThingUpdate event
            // fires.
            if (PlantState == state)
            {
                return;
            }
            PlantState = state;
            UpdateTex();
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        protected override void OnDeath(g_emDamageSource source)
        {
            // The death state is set before base.OnDeath runs. Fire always gives FireDie; mines
            // keep their current state on other deaths.
            if (source == g_emDamageSource.Fire)
            {
                PlantState = g_emPlantState.FireDie;
            }
            else if (def.Plant != null && def.Plant.Kind != g_emPlantKind.Mine)
            {
                PlantState = g_emPlantState.Wither;
            }
            base.OnDeath(source);
        }

        private List<ItemThing> DropList(List<DropItemData> list, Npc npc, bool addcarry, float scale)
        {
            List<ItemThing> rs = new List<ItemThing>();
            if (list == null || !AtG)
            {
                return rs;
            }
            foreach (DropItemData d in list)
            {
                // Entries with no ThingDef, or whose World.RandomRate check returns false, are
                // skipped.
                if (string.IsNullOrEmpty(d.ThingDef) || !World.RandomRate(d.Rate))
                {
                    continue;
                }
                // Count times scale is rounded for each entry. Count 3 at scale 0.3 drops 1; Count
                // 1 at scale 0.4 rounds to 0 and drops nothing.
                int c = Mathf.RoundToInt(d.Count * scale);
                if (c <= 0)
                {
                    continue;
                }
                rs.AddRange(map.DropItems(d.ThingDef, d.Stuff, c, Key, true, true, 0, -1, addcarry));
            }
            return rs;
        }

        /// <summary>
        /// 收获果实：数量随成熟度；能再生的重新开始成熟，不能的收获后死去
        /// </summary>
        public List<ItemThing> DoHarvest(Npc npc = null, bool addcarry = false, float scale = 1)
        {
            if (def.Harvest == null)
            {
                return new List<ItemThing>();
            }
            // Sets the yield factor to the fraction of HarvestProgress. An immature plant instead
            // yields half its growth fraction, so GrowProgress 60 gives 0.3.
            float p = GrowDisable ? 1 : Mathf.Clamp01(HarvestProgress / 100f);
            if (!GrowDisable && GrowProgress < 100)
            {
                p = Mathf.Clamp01(GrowProgress / 100f) * 0.5f;
            }
            List<DropItemData> items = def.Harvest.HarvestItems;
            if (GlowPlant && def.Harvest.HighHarvestItems != null)
            {
                items = def.Harvest.HighHarvestItems;
            }
            List<ItemThing> rs = DropList(items, npc, addcarry, scale * p);
            // Harvest progress always resets. GrowProgress is kept, so a regrowing HighPlant goes
            // straight back to ripening.
            HarvestProgress = 0;
            if (!GrowDisable)
            {
                // Only HighPlants with positive HarvestDays regrow fruit. Others become
                // HarvestedDie, and LowPlants are removed at once.
                if (def.Plant.HarvestDays > 0 && def.Plant.Kind == g_emPlantKind.HighPlant)
                {
                    ChangeState(g_emPlantState.Riping);
                }
                else
                {
                    ChangeState(g_emPlantState.HarvestedDie);
                    if (def.Plant.Kind == g_emPlantKind.LowPlant)
                    {
                        ThingMgr.Instance.RemoveThing(this);
                    }
                }
            }
            return rs;
        }

        /// <summary>
        /// 现在收获大约能得多少（按掉落数量、概率与成熟度）
        /// </summary>
        public float GetHarvestValue()
        {
            //矿石没有收获物，开采所得即其价值
            List<DropItemData> items = def.Harvest == null ? null : def.Plant != null && def.Plant.Kind == g_emPlantKind.Mine ? def.Harvest.DropItems : def.Harvest.HarvestItems;
            if (items == null)
            {
                return 0;
            }
            // The value is the sum of Count times Rate over the list, scaled by HarvestProgress.
            // Mines use their drop list and count as fully grown because GrowDisable is true for
            // them.
            float p = GrowDisable ? 1 : Mathf.Clamp01(HarvestProgress / 100f);
            float v = 0;
            foreach (DropItemData d in items)
            {
                v += d.Count * d.Rate;
            }
            return v * p;
        }

        /// <summary>
        /// 砍伐、开采所得：数量随生长度
        /// </summary>
        public List<ItemThing> DoDrop(Npc npc = null, bool addcarry = false, float scale = 1)
        {
            if (def.Harvest == null)
            {
                return new List<ItemThing>();
            }
            // Cutting or mining yield scales with GrowProgress, so a half-grown plant drops half.
            // Kinds that never grow drop in full.
            float p = GrowDisable ? 1 : Mathf.Clamp01(GrowProgress / 100f);
            List<DropItemData> items = def.Harvest.DropItems;
            if (GlowPlant && def.Harvest.HighDropItems != null)
            {
                items = def.Harvest.HighDropItems;
            }
            return DropList(items, npc, addcarry, scale * p);
        }

        /// <summary>
        /// 砍倒：高秆植物留下树桩，其余直接移除
        /// </summary>
        public void CutRemove()
        {
            // A HighPlant that is not already a stump and lacks NoDisappear becomes a stump:
            // progress is zeroed and its obstacle removed. Everything else leaves the map,
            // including a second cut on a stump.
            if (def.Plant.Kind == g_emPlantKind.HighPlant && PlantState != g_emPlantState.HarvestedDie && def.Plant.NoDisappear <= 0)
            {
                GrowProgress = 0;
                HarvestProgress = 0;
                m_fStumpTime = 0;
                ChangeState(g_emPlantState.HarvestedDie);
                RemoveObstacle();
                return;
            }
            ThingMgr.Instance.RemoveThing(this);
        }

        /// <summary>
        /// 冬天隐去（草根还在，来年再长）
        /// </summary>
        public void WitherHide()
        {
            GrowProgress = 0;
            HarvestProgress = 0;
            // Hide is excluded from IsAlive and feeds IsHide, so growth stops and the plant is not
            // drawn. Progress is zeroed, so any later growth starts from nothing.
            PlantState = g_emPlantState.Hide;
            SetHide(true);
            if (View != null)
            {
                View.gameObject.SetActive(false);
            }
        }

        public void UpdateTex()
        {
            if (View != null)
            {
                View.UpdateTex(this);
            }
        }

        public void UpdateSize()
        {
            if (View != null)
            {
                View.UpdateSize(this);
            }
        }

        protected override void OnPutToGround()
        {
            // Skipped when VisualAble is not positive. If the template fails to load, an empty
            // object is created and given a PlantView, so View is set after this block.
            if (View == null && def.VisualAble > 0)
            {
                GameObject o = ResourceLoader.Inst.NewGameObject("Plant/PlantTemplate");
                if (o == null)
                {
                    o = new GameObject("Plant/PlantTemplate");
                }
                View = o.GetComponent<PlantView>();
                if (View == null)
                {
                    View = o.AddComponent<PlantView>();
                }
                View.Init(this);
            }
        }

        public override void OnDraw(bool frist)
        {
            // Creates the view first if needed, so drawing works even when the plant was never put
            // to ground here.
            OnPutToGround();
            if (View != null)
            {
                View.transform.position = Pos;
                View.gameObject.SetActive(!IsHide);
                if (frist)
                {
                    UpdateSize();
                    UpdateTex();
                }
            }
        }

        public override void OnClearDraw()
        {
            if (View != null)
            {
                // The view is released and destroyed; the next OnDraw creates a new one.
                View.PickUp();
                ResourceLoader.Destroy(View.gameObject);
                View = null;
            }
        }

        public override void Render(float dt)
        {
            // Only plants that are on the ground and not hidden animate.
            if (View != null && AtG && !IsHide)
            {
                View.Render(dt);
            }
        }

        public override string GetDebugLog()
        {
            return base.GetDebugLog() + string.Format(" State:{0} Grow:{1:N1} Harvest:{2:N1} Eff:{3:N2}", PlantState, GrowProgress, HarvestProgress, GrowEfficiency);
        }
    }
}
