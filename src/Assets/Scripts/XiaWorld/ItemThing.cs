/*
 * Holds a stackable item on the map or in a bag: its count, lock totals, equipment bonuses, rot
 * timer, and esoterica or fabao data. Stat properties add a bonus from the stuff material to the
 * item definition's equipment values. RotStartDay and RotSpeed turn the saved rot timer into a
 * delay and a decay rate, which OnStep applies while the item lies on the ground. Split moves part
 * of a stack into a new item, copying its attributes and sharing the ling value by count. OnDraw,
 * Render and OnClearDraw create, update and release the item's view object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// 物品：可堆叠、拆分、被搬运和放进包裹
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemThing : Thing
    {
        [JsonProperty]
        public bool NeedClick;
        [JsonProperty]
        public bool IsNormalWeapon;
        /// <summary>
        /// ID of the owner whose bag holds the item; FixItem treats any value above 0 as bagged.
        /// </summary>
        [JsonProperty]
        public int InWhoseBag { get; set; }
        [JsonProperty]
        public int PackBuilding { get; set; }
        [JsonProperty]
        public int Bind2Npc { get; set; }
        [JsonProperty]
        public string EsotericaID { get; private set; }
        [JsonProperty]
        public FabaoData Fabao { get; private set; }
        [JsonProperty]
        public List<ItemEquptData> EquptData { get; private set; }
        [JsonProperty]
        public int LingPower { get; private set; }
        [JsonProperty]
        public int YouPower { get; private set; }
        /// <summary>
        /// Seconds of accumulated rot time; the value is saved and copied to split stacks so their
        /// rot timers match.
        /// </summary>
        [JsonProperty]
        private float m_fRotTime;

        public ThingViewBase View { get; private set; }

        public ItemThing()
        {
        }

        public ItemThing(Map _map, int count = 1) : base(g_emThingType.Item, _map)
        {
            // A count below 1 is raised to 1, and both locks start with their totals set to that
            // count.
            Count = Mathf.Max(1, count);
            Lock.ChangeTotalCount(Count);
            CMDLock.ChangeTotalCount(Count);
        }

        public int FreeCount
        {
            // The part of Count not held by Lock, floored at 0; for example, 5 items with 2 locked
            // gives 3.
            get { return Mathf.Max(0, Count - Lock.LockCount); }
        }

        public bool IsEsoterica
        {
            get { return !string.IsNullOrEmpty(EsotericaID); }
        }

        public bool IsFaBao
        {
            get { return Fabao != null; }
        }

        public override Vector3 ViewPos
        {
            get
            {
                // The view's position is used only while its object is active; a hidden or missing
                // view falls back to Pos.
                if (View != null && View.gameObject.activeSelf)
                {
                    return View.transform.position;
                }
                return Pos;
            }
        }

        private float StuffScale
        {
            // Zero when the definition has no equipment data, which cancels any material bonus in
            // the properties below.
            get { return def.Item.Equip != null ? def.Item.Equip.PropertyScaleFromStuff : 0; }
        }

        private ItemDataBeMaterial StuffMaterial
        {
            get { return StuffDef != null && StuffDef.Item != null ? StuffDef.Item.BeMaterial : null; }
        }

        public float TempMaxAdd
        {
            get
            {
                // The equipment base plus the material's bonus times StuffScale; for example, base
                // 10, material bonus 20 and scale 0.5 give 20. The three properties below follow
                // the same rule.
                float v = def.Item.Equip != null ? def.Item.Equip.TemperatureMaxAdd : 0;
                if (StuffMaterial != null)
                {
                    v += StuffMaterial.TemperatureMaxAddWhenBeMain * StuffScale;
                }
                return v;
            }
        }

        public float TempMinAdd
        {
            get
            {
                float v = def.Item.Equip != null ? def.Item.Equip.TemperatureMinAdd : 0;
                if (StuffMaterial != null)
                {
                    v += StuffMaterial.TemperatureMinAddWhenBeMain * StuffScale;
                }
                return v;
            }
        }

        public float AttackSpeed
        {
            get
            {
                float v = def.Item.Equip != null ? def.Item.Equip.AttackSpeed : 0;
                if (StuffMaterial != null)
                {
                    v += StuffMaterial.AttackSpeedWhenBeMain * StuffScale;
                }
                return v;
            }
        }

        public float LingShield
        {
            get
            {
                float v = def.Item.Equip != null ? def.Item.Equip.ArmorLingShield : 0;
                if (StuffMaterial != null)
                {
                    v += StuffMaterial.LingShieldWhenBeMain * StuffScale;
                }
                return v;
            }
        }

        /// <summary>
        /// 朽坏速度（每秒掉的耐久），未到腐朽时间或不会腐朽时为 0
        /// </summary>
        public float RotSpeed
        {
            get
            {
                // Decay waits until RotStartDay reaches 0, so an item still in its grace time has
                // a speed of 0.
                if (def.Item.Rot == null || def.Item.Rot.RotSpeed <= 0 || RotStartDay > 0)
                {
                    return 0;
                }
                return def.Item.Rot.RotSpeed;
            }
        }

        /// <summary>
        /// 还有多少秒开始腐朽
        /// </summary>
        public float RotStartDay
        {
            get
            {
                if (def.Item.Rot == null || def.Item.Rot.DaysToRotStart <= 0)
                {
                    return 0;
                }
                // A day counts as 600 seconds here: DaysToRotStart 2 gives 1200 s, and after 300 s
                // of rot time, 900 s remain.
                return Mathf.Max(0, def.Item.Rot.DaysToRotStart * 600f - m_fRotTime);
            }
        }

        public bool EatAble()
        {
            return def.Item != null && (def.Item.Food != null || def.Item.Drug != null || def.Item.Elixir != null);
        }

        public void SetQuality(float q)
        {
            // Quality is clamped to 0..1, and a ThingUpdate event is raised so listeners refresh.
            Quality = Mathf.Clamp(q, 0, 1);
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        /// <summary>
        /// 品质对装备数值的倍率：无品质为 1，品质 0~1 对应 0.5~1.5
        /// </summary>
        public float GetQualityEquipValue()
        {
            float q = GetQuality();
            // A negative value means no quality; for example, quality 0.3 gives 0.8.
            if (q < 0)
            {
                return 1;
            }
            return 0.5f + q;
        }

        public void AddEquiptData(string name, float addv, float addp)
        {
            if (EquptData == null)
            {
                EquptData = new List<ItemEquptData>();
            }
            // Bonuses accumulate per name: a second call with the same name adds to the existing
            // entry instead of creating a new one.
            ItemEquptData data = EquptData.Find(d => d.name == name);
            if (data == null)
            {
                data = new ItemEquptData();
                data.name = name;
                EquptData.Add(data);
            }
            data.addv += addv;
            data.addp += addp;
        }

        public void SoulCrystalYouPowerUp(int ling, int you, int rate)
        {
            LingPower += ling;
            YouPower += you;
            Rate = Rate + rate;
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        public void InitEsoterica(EsotericaData data)
        {
            // A null data leaves the item unchanged.
            if (data == null)
            {
                return;
            }
            EsotericaID = data.Name;
            SetName(string.Format(TFMgr.Get("《{0}》"), data.DisplayName));
            SetElementKind(data.Element);
        }

        public void InitFabao(int rate, ThingDef odef, string ostuff, string oname, g_emItemLable kind, float quality, string suffix, g_emElementKind element)
        {
            Fabao = new FabaoData();
            Fabao.Init(this, rate, odef, ostuff, oname, kind, quality, element);
            Rate = rate;
            // Quality above 1 is capped. The element changes only for an element other than None,
            // and the name changes only when the suffix is not empty.
            SetQuality(quality > 1 ? 1 : quality);
            if (element != g_emElementKind.None)
            {
                SetElementKind(element);
            }
            if (!string.IsNullOrEmpty(suffix))
            {
                SetName(oname + suffix);
            }
        }

        public void InitFabao(ItemThing oitem, g_emItemLable kind, float lingfix = 1, float Qualityadd = 0, float godrate = 1)
        {
            // An item without quality (negative) counts as 0 before the addition; for example, -1
            // plus 0.2 gives 0.2.
            float q = Mathf.Clamp(Mathf.Max(oitem.GetQuality(), 0) + Qualityadd, 0, 1);
            InitFabao(oitem.Rate, oitem.def, oitem.StuffDef != null ? oitem.StuffDef.Name : null, oitem.GetName(), kind, q, null, oitem.ElementKind);
            Fabao.OName = oitem.GetName();
            AddLing(oitem.LingV * lingfix);
            if (godrate > 1)
            {
                // The extra god count is the whole part of godrate minus one; for example, 2.7
                // adds 1.
                Fabao.AddGodCount(Mathf.FloorToInt(godrate) - 1);
            }
        }

        /// <summary>
        /// 拆出 count 个成为新物品；全部拆出时返回自身
        /// </summary>
        public ItemThing Split(int count, bool removecmd = false)
        {
            // When the whole stack is returned, its carry command is dropped first if removecmd is
            // set; a count of 0 or less returns null.
            if (count >= Count)
            {
                if (removecmd)
                {
                    RemoveCommand("Carry");
                }
                return this;
            }
            if (count <= 0)
            {
                return null;
            }
            ItemThing item = ThingMgr.Instance.AddItemThing(0, def.Name, map, count);
            item.InheritDataFromMade(StuffDef, StuffCount, 0);
            item.Quality = Quality;
            item.Rate = Rate;
            item.Hp = Mathf.Min(Hp, item.MaxHp);
            item.SetElementKind(Element);
            item.Author = Author;
            item.LingPower = LingPower;
            item.YouPower = YouPower;
            item.m_fRotTime = m_fRotTime;
            if (m_szName != null)
            {
                item.SetName(m_szName);
            }
            // Ling is shared by count: LingV 100 over 4 items, splitting off 1, gives 25. The new
            // item is brought to that share, and the same amount is taken from this stack before
            // its count shrinks.
            float ling = Count > 0 ? LingV * count / Count : 0;
            item.AddLing(ling - item.LingV);
            AddLing(-ling);
            ChangeCount(Count - count, true);
            return item;
        }

        /// <summary>
        /// 改了优先级之类的设置后，重新安排搬运
        /// </summary>
        public void FixItem()
        {
            // Only a valid item on the ground and in no bag gets its carry command re-created.
            if (!AtG || !IsValid || InWhoseBag > 0)
            {
                return;
            }
            RemoveCommand("Carry");
            AddCommandIfNotExist("Carry");
        }

        /// <summary>
        /// 让玩家看到它：驱散所在处的迷雾
        /// </summary>
        public void FoundMe()
        {
            // Off the ground the call does nothing; otherwise the fog at its grid is cleared, when
            // fog rendering exists.
            if (!AtG)
            {
                return;
            }
            int x, y;
            GridMgr.Inst.Key2P(Key, out x, out y);
            if (MapRender.Instance != null && MapRender.Instance.Fog != null)
            {
                MapRender.Instance.Fog.Unfog(x, y);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        public override string GetName()
        {
            // An unnamed fabao shows the name of the item it was made from.
            if (IsFaBao && string.IsNullOrEmpty(m_szName) && !string.IsNullOrEmpty(Fabao.OName))
            {
                return Fabao.OName;
            }
            return base.GetName();
        }

        protected override void OnStep(float dt)
        {
            // Only an item on the ground whose definition has a positive rot speed can rot.
            if (def == null || def.Item == null || def.Item.Rot == null || def.Item.Rot.RotSpeed <= 0 || !AtG)
            {
                return;
            }
            //低温下不腐朽
            if (map.GetTemperature(Key) <= def.Item.Rot.TempMin)
            {
                return;
            }
            // The rot timer advances only above TempMin, so cold storage delays both the start of
            // rot and the decay itself.
            m_fRotTime += dt;
            float speed = RotSpeed;
            if (speed > 0)
            {
                AddHealth(-speed * dt);
            }
        }

        protected override void OnDeath(g_emDamageSource source)
        {
            // The grid, ground state and rot product are read before base.OnDeath, so the values
            // from before death are used.
            int key = Key;
            bool atg = AtG;
            string rot = def.Item.Rot != null ? def.Item.Rot.DestroyThing : null;
            base.OnDeath(source);
            // The rot product is dropped, as many as the stack count, only for a ground item dying
            // with damage source None.
            if (atg && source == g_emDamageSource.None && !string.IsNullOrEmpty(rot))
            {
                map.DropItems(rot, null, Count, key);
            }
        }

        public override void OnDraw(bool frist)
        {
            // An item without a grid key is not drawn.
            if (Key <= 0)
            {
                return;
            }
            if (View == null)
            {
                // When the template cannot be loaded, an empty object is made instead, and a
                // ThingViewBase is added if the object lacks one.
                GameObject o = ResourceLoader.Inst.NewGameObject("Item/ItemTemplate");
                if (o == null)
                {
                    o = new GameObject("Item/ItemTemplate");
                }
                View = o.GetComponent<ThingViewBase>();
                if (View == null)
                {
                    View = o.AddComponent<ThingViewBase>();
                }
                View.Init(this);
            }
            View.transform.position = Pos;
            View.gameObject.SetActive(!IsHide);
        }

        public override void OnClearDraw()
        {
            if (View != null)
            {
                // The view is picked up and destroyed, and View is reset so that the next OnDraw
                // builds a new one.
                View.PickUp();
                ResourceLoader.Destroy(View.gameObject);
                View = null;
            }
        }

        public override void Render(float dt)
        {
            // Only a visible view of an item on the ground is updated.
            if (View != null && AtG && !IsHide)
            {
                View.Render(dt);
            }
        }

        public override string GetDebugLog()
        {
            return base.GetDebugLog() + string.Format(" Free:{0} Bag:{1}", FreeCount, InWhoseBag);
        }
    }
}
