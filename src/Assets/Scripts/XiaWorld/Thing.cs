/*
 * Models one object placed on the game map (item, plant, building or Npc), holding its grid key,
 * hit points, stack count, locks, material and quality, and driving how it changes the shared Map.
 * A thing is built, given a def through Init, then placed with SetPostion, which runs SetKey: on
 * first placement this registers it with map.Things and, through DoPreWorking, adds walk-cost
 * obstacles, shadow, ling, element, heat and light sources. PickUp, also reached from Destroy,
 * reverses that through DoStopWorking and resets Key to 0. Step is the per-tick entry point for
 * fight logic, fire damage and ignition, the attached lua class and subclass OnStep. Subclasses
 * take part through the virtual On* hooks. Save data is written and read positionally in
 * GetSaveData and LoadSaveData, and AfterLoad then re-places ground things.
 */
using DG.Tweening;
using FoW;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Fight;
using XiaWorld.SaveLoad;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// Only members marked JsonProperty go through JSON; the rest is carried by the positional
    /// SL_Thing record or rebuilt on load.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [LuaCallCSharp(GenFlag.No)]
    public class Thing : SLClassDataAddion<SL_Thing>,IRenderAble,ILockUnit
    {
        /// <summary>
        /// AddHealth clamps Hp to 0 at the lowest, so in practice this is true exactly when Hp
        /// reaches 0 and no Work-source reset lifted it back to 1.
        /// </summary>
        public virtual bool IsDeath
        {
            get { return Hp <= 0; }
        }

        public int ID { get; set; }

        [JsonProperty]
        public string m_sDesc;
        [JsonProperty]
        public string m_sMod;
        [JsonProperty]
        public string m_sEqMod;

        public int HotKey = -1;

        /// <summary>
        /// Changed through ChangeCount, which keeps both locks in step and removes the thing when
        /// the count reaches 0.
        /// </summary>
        public int Count { get; protected set; }
        /// <summary>
        /// SetPostion(int) snaps this to the grid centre, so Npcs, which can stand between cells,
        /// save and restore it separately.
        /// </summary>
        public Vector3 Pos { get; protected set; }

        /// <summary>
        /// Grid key on the map; PickUp sets it to 0 and SetKey sets it to -1 before placing a thing
        /// that is not on the ground.
        /// </summary>
        public int Key { get; protected set; }

        public g_emThingType ThingType { get; protected set; }

        [JsonProperty]
        public ThingDef def { get; private set; }

        public bool IsValid { get; private set; }
        
        /// <summary>
        /// True from the end of SetKey's placement branch until PickUp; it decides whether Step,
        /// ChangeBeauty and PickUp touch the map.
        /// </summary>
        public bool AtG { get; protected set; }
        public g_emThingDir Dir { get; private set; }

        [JsonProperty]
        public int StoryCMD;

        [JsonProperty]
        public float CreateTime;

        public float Hp { get; protected set; }

        public string RoofDef { get; set; }

        [JsonProperty]
        public string RoofStuff { get; set; }

        [JsonProperty]
        public float BurningPoint { get; private set; }

        [JsonProperty]
        public ThingsBag Bag { get; protected set; }

        [JsonProperty]
        public string Author { get; set; }

        /// <summary>
        /// Holds only the container's ID; 0 means no container, and the object is looked up again
        /// on each access.
        /// </summary>
        public int m_SpaceID { get; private set; }

        [JsonIgnore]
        public SpaceThing SpaceThing
        {
            // Goes through ThingMgr each call, so it returns null when the ID is not positive or
            // the found thing is not a SpaceThing.
            get
            {
                if (m_SpaceID <= 0)
                {
                    return null;
                }
                return ThingMgr.Instance.FindThingByID(m_SpaceID) as SpaceThing;
            }
            set
            {
                if (value == null)
                {
                    m_SpaceID = 0;
                }
                else
                {
                    m_SpaceID = value.ID;
                }
            }
        }

        /// <summary>
        /// Key at the time of the last Draw.
        /// </summary>
        public int LastRenderKey { get; protected set; }
        /// <summary>
        /// Last key that the map reported as walkable; SetKey skips key 0 when updating it.
        /// </summary>
        public int LastWalkable { get; protected set; }
        

        

        /// <summary>
        /// Created with a total of 1 in the typed constructor; ChangeCount updates its total on
        /// every count change.
        /// </summary>
        [JsonProperty]
        public LockTool Lock { get; protected set; }

        /// <summary>
        /// ChangeCount updates this lock's total only when the count goes up.
        /// </summary>
        [JsonProperty]
        public LockTool CMDLock { get; protected set; }

        /// <summary>
        /// The flag is read through the virtual IsHide, and Step skips fire handling while it is
        /// set.
        /// </summary>
        public void SetHide(bool b)
        {
            Hide = b;
        }

        [JsonProperty]
        protected bool Hide;

        public virtual bool IsHide
        {
            get { return Hide; }
        }

        /// <summary>
        /// Whether Draw has run since the last ClearDraw or PickUp; Draw passes its inverse to
        /// OnDraw as the first-draw flag.
        /// </summary>
        protected bool m_bFrishRender;

        public MapEffectSourceData ElementSource { get; protected set; }
        public MapEffectSourceData LightSource { get; private set; }
        public string LightColor { get; private set; }
        public float LingV { get; private set; }

        /// <summary>
        /// Set between 0 and 1 by InheritDataFromMade and saved; outside callers read it only
        /// through GetQuality.
        /// </summary>
        protected float Quality { get; set; }

        [JsonProperty]
        public ThingDef StuffDef { get; protected set; }
        [JsonProperty]
        public int StuffCount { get; protected set; }

        public bool IsSelected { get; protected set; }

        /// <summary>
        /// Returns -1 for things that are not items with a quality label; callers use
        /// Mathf.Abs(GetQuality()) so those things scale by 1, while a 0.5-quality item scales
        /// heat, light and ling by 0.5.
        /// </summary>
        public float GetQuality()
        {
            if (ThingType == g_emThingType.Item && GameDefine.CheckLableHasQuality(def.Item.Lable))
            {
                return Quality;
            }
            return -1;
        }

        /// <summary>
        /// The comparison uses the virtual Actable, so a subclass override of Actable decides
        /// whether the call is a no-op; the stored flag is the inverse.
        /// </summary>
        public void SetActable(bool b)
        {
            if (b == Actable)
            {
                return;
            }
            ActDisable = !b;
            OnSetActable(b);
        }


        /// <summary>
        /// Clamps to 0..2, so 5 becomes 2 and -1 becomes 0; no update event is raised.
        /// </summary>
        public void SetPriority(int level)
        {
            level = Mathf.Clamp(level, 0, 2);
            if (level == Priority)
            {
                return;
            }
            Priority = level;
        }

        protected virtual void OnSetActable(bool b)
        {
        }

        [JsonProperty]
        public float DynamicLing { get; protected set; }

        [JsonProperty]
        public g_emFightCamp Camp { get; protected set; }

        [JsonProperty]
        public FightBody FightBody { get; protected set; }

        [JsonProperty]
        public bool ActDisable { get; protected set; }

        [JsonProperty]
        public int Priority { get; set; }

        [JsonProperty]
        public float AccommodateAddv { get; set; }

        public virtual bool Actable
        {
            get
            {
                return !ActDisable;
            }
        }
        public AreaRoom AtRoom { get; private set; }
        /// <summary>
        /// Invoked from Destroy after IsValid is cleared and before the fight body and lua class
        /// are torn down.
        /// </summary>
        public System.Action<Thing> EventOnDestroy;
        /// <summary>
        /// Receives the thing and the signed count difference, for example -2 when 5 becomes 3.
        /// </summary>
        public System.Action<Thing, int> EventOnCountChange;

        public virtual Vector3 ViewPos
        {
            get
            {
                return Pos;
            }
        }
        public virtual Vector3 ViewHitPos
        {
            get
            {
                return Pos;
            }
        }

        /// <summary>
        /// Non-quality things report -1 from GetQuality, so they never count as art.
        /// </summary>
        public bool IsArt
        {
            get
            {
                return GetQuality() >= 0.9f;
            }
        }

        /// <summary>
        /// Created in Init when the def names a class; Step, placement, PickUp, Destroy and
        /// save/load forward to it.
        /// </summary>
        public ThingClassBase luaclass;
        public bool IsInAreaLife;
        public bool IsThingsDataAdd;

        /// <summary>
        /// Unlike SetDesc, SetMod and SetEquptMod, this raises ThingUpdate so listeners refresh the
        /// shown name.
        /// </summary>
        public void SetName(string name)
        {
            m_szName = name;
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }


        public void SetDesc(string desc)
        {
            m_sDesc = desc;
        }

        public void SetMod(string desc)
        {
            m_sMod = desc;
        }

        public void SetEquptMod(string desc)
        {
            m_sEqMod = desc;
        }

        /// <summary>
        /// Handle of the temperature effect this thing has on the map, kept so SetHeat can remove
        /// it before adding a new one or on stop.
        /// </summary>
        private MapEffectSourceData m_cHeatSource;
        /// <summary>
        /// Handle of the LingAddion effect added by SetLing, kept for removal.
        /// </summary>
        private MapEffectSourceData m_cLingAddSource;

        protected float m_fFlammability;
        /// <summary>
        /// A crafted value set by InheritDataFromMade takes precedence; because 0 means unset, a
        /// crafted flammability of exactly 0 falls back to the def value clamped to 0..1.
        /// </summary>
        public float Flammability
        {
            get
            {
                if (m_fFlammability != 0)
                {
                    return m_fFlammability;
                }
                return Mathf.Clamp(def.Flammability != null ? def.Flammability.Flammability : 0,0,1);
            }
        }

        protected int m_nBeauty { get; set; }

        /// <summary>
        /// Same fallback as Flammability: a stored beauty of 0 cannot be told apart from unset and
        /// yields def.Beauty.
        /// </summary>
        public float Beauty
        {
            get
            {
                if (m_nBeauty != 0)
                {
                    return m_nBeauty;
                }
                return def.Beauty;
            }
        }

        protected float m_nMaxHp;

        /// <summary>
        /// A crafted maximum from InheritDataFromMade wins; otherwise the def value is used, and
        /// Init reads this after def is set.
        /// </summary>
        public virtual float MaxHp
        {
            get
            {
                if (m_nMaxHp != 0)
                {
                    return m_nMaxHp;
                }
                return def.MaxHitPoints;
            }
        }

        protected string m_szName;
        /// <summary>
        /// Both light queries use the grid Key, so they only mean something while the thing is
        /// placed.
        /// </summary>
        public bool InLight
        {
            get
            {
                return map.IsInLight(Key);
            }
        }

        public bool InDark
        {
            get
            {
                return map.IsInDark(Key);
            }
        }


        /// <summary>
        /// Ling data on the material overrides the def's own ling data.
        /// </summary>
        public float Attenuation
        {
            get
            {
                if (StuffDef != null && StuffDef.Ling != null)
                {
                    return StuffDef.Ling.Attenuation;
                }
                return def != null && def.Ling != null ? def.Ling.Attenuation : 0;
            }
        }

        public float Absorption
        {
            get
            {
                if (StuffDef != null && StuffDef.Ling != null)
                {
                    return StuffDef.Ling.Absorption;
                }
                return def.Ling != null ? def.Ling.Absorption : 0;
            }
        }

        /// <summary>
        /// Base capacity scales with absolute quality before the flat bonus: material Accommodate
        /// 10, quality 0.5 and AccommodateAddv 2 give 10*0.5+2 = 7.
        /// </summary>
        public float Accommodate
        {
            get
            {
                if (StuffDef != null && StuffDef.Ling != null)
                {
                    return StuffDef.Ling.Accommodate * Mathf.Abs(GetQuality()) + AccommodateAddv;
                }
                return (def.Ling != null ? def.Ling.Accommodate * Mathf.Abs(GetQuality()) : 0) + AccommodateAddv;
            }
        }

        /// <summary>
        /// A def LingMax of 0 or less means unlimited, which AddLing treats as float.MaxValue.
        /// </summary>
        public virtual float MaxLing
        {
            get
            {
                if (def.LingMax > 0)
                {
                    return def.LingMax;
                }
                return float.MaxValue;
            }
        }

        /// <summary>
        /// Zero without element data; otherwise the def value, plus the main material's bonus when
        /// a material with BeMaterial data is set.
        /// </summary>
        public virtual float ElementPower
        {
            get
            {
                if (def.Element != null)
                {
                    if (StuffDef != null && StuffDef.Item.BeMaterial != null)
                    {
                        return def.Element.Value + (StuffDef.Item.BeMaterial.ElementPowerWhenBeMain);
                    }
                    return def.Element.Value;
                }
                return 0;
            }
        }

        public bool IsPlayerThing
        {
            get { 
                return Camp == g_emFightCamp.Player;
            }
        }

        public bool IsEnemyThing
        {
            get { return Camp == g_emFightCamp.Enemy; }
        }

        /// <summary>
        /// Cache of the "_Rate" tag, refreshed by the Rate getter and setter and written by
        /// GetSaveData.
        /// </summary>
        public int TempRate
        {
            get; private set;
        }

        /// <summary>
        /// The value lives in TagData under "_Rate"; reading it also refreshes TempRate.
        /// </summary>
        public int Rate 
        { 
            get
            {
                TempRate = TagData.GetTagLevel("_Rate");
                return TempRate;
            }
            set
            {
                // Clamps to 0..12 and writes only on a real change, so setting the same value
                // raises no ThingUpdate.
                value = Mathf.Clamp(value, 0, 12);
                if(value != TagData.GetTagLevel("_Rate"))
                {
                    TagData.SetTag("_Rate",value);
                    TempRate = value;
                    EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
                }
            }
        }

        /// <summary>
        /// Applies damage through AddHealth, which may already run OnDeath, then notifies the fight
        /// body; the base version returns true, and the skill overload treats false from an
        /// override as a miss.
        /// </summary>
        public virtual bool ReduceDamage(float v, Npc from = null, g_emElementKind element = g_emElementKind.None, g_emDamageSource source = g_emDamageSource.None, Vector3? hitpos = null)
        {

            AddHealth(-v, source);
            if (FightBody != null)
            {
                FightBody.OnBeReduceDamage(from);
            }
            //被攻击了
            if (from != null && IsPlayerThing && ThingType != g_emThingType.Npc)
            {
                // Two message systems are supported; the static flag picks which one receives the
                // attack notice for this key.
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.AddMsg(35, null, null, Key, true);
                else
                    MessageMgr.Instance.AddMessage(7, new List<Thing>() { this }, null, -1, Key);

                EventMgr.Instance.EventTrigger(g_emEvent.WillFightBodyBeHit, this, true, Vector2.zero,from);
            }
            return true;
        }

        /// <summary>
        /// Returns false without a source Npc. Npc attackers scale the skill value by 1 plus their
        /// spell power property, so Value 20 with a property of 0.5 deals 30.
        /// </summary>
        public bool ReduceDamage(FightSkillDef skill,Npc from,float addion = 1,string fromex = null)
        {
            if(from == null)
            {
                return false;
            }
            if (!ReduceDamage(skill.Value * (from.ThingType == g_emThingType.Npc ? (1 + from.GetProperty("NpcFight_SpellPowerAddP")) : 1)
                              ,from))
            {
                return false;
            }
            // Extra damage and modifiers from the skill apply only when the target is an Npc, and
            // only after the base damage went through.
            if (ThingType == g_emThingType.Npc && skill.Effect != null)
            {
                if (skill.Effect.AtkDamage != null)
                {
                    // The damage source label is the attacker's name, extended by a localized
                    // connector and fromex when fromex is given.
                    GameDefine.RandomDamage(this as Npc, skill.Effect.AtkDamage,addion,from.GetName()+(string.IsNullOrEmpty(fromex) ? string.Empty: TFMgr.Get("的")+fromex));
                }
                if (!string.IsNullOrEmpty(skill.Effect.Modifier))
                {
                    (this as Npc).PropertyMgr.AddModifier(skill.Effect.Modifier);
                }

            }
            return true;
        }

        /// <summary>
        /// Only Dir changes here; ColliderData was built from the Dir at Init or ChangeDef time and
        /// is not rebuilt by this method.
        /// </summary>
        public void Rot(g_emThingDir dir)
        {
            if (dir == Dir)
            {
                return;
            }
            this.Dir = dir;

            OnRot(dir);
        }

        /// <summary>
        /// While on the ground, each covered cell (or the own key when the collider yields none)
        /// gets the difference between new and old beauty, so old 3 and new 5 add +2 per cell;
        /// m_nBeauty is written last because Beauty must still return the old value inside the
        /// loop.
        /// </summary>
        public void ChangeBeauty(int v)
        {
            if (AtG)
            {
                List<int> obspos = null;

                if (ColliderData != null)
                {
                    obspos = ColliderData.GetObstacle(Key);
                }
                else
                {
                    obspos = new List<int>();
                }

                if (obspos.Count == 0)
                {
                    obspos.Add(Key);
                }
                for (int i = 0; i < obspos.Count; i++)
                {
                    int key = obspos[i];
                    map.AddBeauty(key, -Beauty + v);
                }
            }
            m_nBeauty = v;
        }

        /// <summary>
        /// The fight body is switched before Camp changes, and a ThingUpdate event follows; setting
        /// the same camp does nothing.
        /// </summary>
        public void SetCamp(g_emFightCamp value)
        {
            if (value == Camp)
            {
                return ;
            }
            if (FightBody != null)
            {
                FightBody.SetCamp(value);
            }
            Camp = value;
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        /// <summary>
        /// Explicit element override; None means the kind is derived in ElementKind.
        /// </summary>
        [JsonProperty]
        public g_emElementKind Element;
        public void SetElementKind(g_emElementKind k)
        {
            Element = k;
        }
        /// <summary>
        /// Resolution order: explicit Element, then the material's kind when the def has none and
        /// does not forbid one through NoElementKind, then the def's kind.
        /// </summary>
        public virtual g_emElementKind ElementKind
        {
            get
            {

                if (Element != g_emElementKind.None)
                {
                    return Element;
                }
                if (def.ElementKind == g_emElementKind.None && def.NoElementKind <= 0 &&  StuffDef != null)
                {
                    return StuffDef.ElementKind;
                }
                return def.ElementKind;
            }
        }

        /// <summary>
        /// Records the room and lets subclasses react; AtRoom is saved by room ID in GetSaveData.
        /// </summary>
        public void EnterRoom(AreaRoom room)
        {
            AtRoom = room;
            OnEnterRoom(room);
        }

        public void LeaveRoom()
        {
            AtRoom = null;
            OnLeaveRoom();
        }

        /// <summary>
        /// Obstacle keys cached by GetObstacle; RemoveObstacle sets it to null, so GetObstacleKeys
        /// returns null after removal until the next GetObstacle.
        /// </summary>
        private List<int> m_lisObstacles = new List<int>();

        public List<int> GetObstacleKeys()
        {
            return m_lisObstacles;
        }

        /// <summary>
        /// Goes through ChangeCount, so subtracting the whole stack removes the thing.
        /// </summary>
        public void SubCount(int sub)
        {
            ChangeCount(Count - sub);
        }

        /// <summary>
        /// Hp is clamped to 0..MaxHp, and OnAddHp gets the requested value, not the clamped change.
        /// At 0, Work damage leaves the thing at 1 Hp instead of killing it: Hp 5 with -8 from Work
        /// ends at 1, from Fire it runs OnDeath.
        /// </summary>
        public void AddHealth(float value, g_emDamageSource source = g_emDamageSource.None)
        {
            this.Hp = Mathf.Clamp(Hp + value, 0, MaxHp);
            OnAddHp(value);
            if (Hp == 0)
            {

                if (source == g_emDamageSource.Work)
                {
                    Hp = 1;
                }
                else
                {
                    OnDeath(source);
                }
                
            }
        }

        /// <summary>
        /// These flags record which map layers currently hold this thing's data, so repeated
        /// Set*Obstacle or shadow calls in the same direction are ignored.
        /// </summary>
        private bool m_bSetShadow;
        private bool m_bSetFogBlock;
        private bool m_bSetLightBlock;
        private bool m_bSetMissileBlock;
        /// <summary>
        /// ID returned by map.Ling.AddLingSource, needed by SetLing to remove the source again.
        /// </summary>
        private int m_nLingSourceID;

        /// <summary>
        /// Only plants that are not of the Mine kind and have BlockLight block fog in the base
        /// class.
        /// </summary>
        public virtual bool CheckBlockFog()
        {
            return def.Type == g_emThingType.Plant  && def.Plant.Kind != g_emPlantKind.Mine && def.BlockLight > 0;
        }
        public virtual bool CheckBlockMissile()
        {
            return def.BlockMissile > 0 && def.ColliderKind == g_emColliderKind.NoPass;
        }

        /// <summary>
        /// Key is copied before RemoveThing so the fire drop goes to the cell where the thing died.
        /// Only fire deaths roll FlameSpawnChance, and a successful roll drops a random item from
        /// FlameSpawnThingDef there.
        /// </summary>
        protected virtual void OnDeath(g_emDamageSource source)
        {
            int key = Key;
            ThingMgr.Instance.RemoveThing(this);
            if (source == g_emDamageSource.Fire)
            {
                if (def.Flammability != null)
                {
                    if (!string.IsNullOrEmpty(def.Flammability.FlameSpawnThingDef))
                    {
                        if (World.RandomRate(def.Flammability.FlameSpawnChance))
                        {
                            var v = ItemRandomMachine.RandomItem(def.Flammability.FlameSpawnThingDef);
                            if (v != null)
                            {
                                map.DropItem(v,key,true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes 1 to the LightObs layer for placed cells or 0 on removal, over the cells stored
        /// by SetupObstacle or the own key when none were stored; room-making buildings mark the
        /// cell above each one instead.
        /// </summary>
        public void SetLightObstacle(bool remove = false)
        {
            if (def.BlockLight > 0)
            {
                if (m_bSetLightBlock && !remove)
                {
                    return;
                }
                if (!m_bSetLightBlock && remove)
                {
                    return;
                }
                m_bSetLightBlock = !remove;
                if(m_lisLastObstacle.Count > 0)
                {
                    for(int i=0;i< m_lisLastObstacle.Count; i++)
                    {
                        int key = m_lisLastObstacle[i];
                        if(def.Building != null && def.Building.CanMakeRoom>0)
                        {
                            key = GridMgr.Inst.GetGrid(key,g_emGridDir.Up,false);
                        }
                        MapRender.Instance.SetTileData(g_emTileMapType.LightObs, key, 0, remove ? 0 : 1);
                    }
                }
                else
                {
                    int key = Key;
                    if (def.Building != null && def.Building.CanMakeRoom > 0)
                    {
                        key = GridMgr.Inst.GetGrid(key, g_emGridDir.Up, false);
                    }
                    MapRender.Instance.SetTileData(g_emTileMapType.LightObs, key, 0, remove ? 0 : 1);
                }
                
               
            }
        }

        


        /// <summary>
        /// Writes 2 to the FogObs layer, or 0 on removal, for fog-blocking plants; the second block
        /// runs for buildings and fog blockers even when the first was skipped by its flag.
        /// </summary>
        public void SetFogObstacle(bool remove = false)
        {
            if (CheckBlockFog())
            {
                if (m_bSetFogBlock && !remove)
                {
                    return;
                }
                if (!m_bSetFogBlock && remove)
                {
                    return;
                }
                m_bSetFogBlock = !remove;
                if (m_lisLastObstacle.Count > 0)
                {
                    for (int i = 0; i < m_lisLastObstacle.Count; i++)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.FogObs,m_lisLastObstacle[i],0, remove ? 0 : 2);
                    }
                }
                else
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.FogObs, Key,0, remove ? 0 : 2);
                }
            }

            if (ThingType == g_emThingType.Building || CheckBlockFog())
            {
                if (remove)
                {
                    // On removal, nearby fog units with Once set get Drawed = 2.
                    var list = FogOfWar.current.GetNearlyUnit(Pos);
                    for (int i = 0; i < list.Count; i++)
                    {
                        FogOfWarUnit tv = list[i];
                        if (tv.Once)
                        {
                            tv.Drawed = 2;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same toggle pattern as the light and fog layers, writing 8 to the MissileObs layer for
        /// things that block missiles and cannot be passed.
        /// </summary>
        public void SetMissileObstacle(bool remove = false)
        {
            if (CheckBlockMissile())
            {
                if (m_bSetMissileBlock && !remove)
                {
                    return;
                }
                if (!m_bSetMissileBlock && remove)
                {
                    return;
                }
                m_bSetMissileBlock = !remove;
                if (m_lisLastObstacle.Count > 0)
                {
                    for (int i = 0; i < m_lisLastObstacle.Count; i++)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.MissileObs, m_lisLastObstacle[i], 0, remove ? 0 : 8);
                    }
                }
                else
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.MissileObs, Key, 0, remove ? 0 : 8);
                }
            }
        }

        /// <summary>
        /// Replaces DynamicLing with v; it does not add to it.
        /// </summary>
        public void DynamicAddLing(float v)
        {
            DynamicLing = v;
        }

        /// <summary>
        /// A positive amount is ignored once LingV is at the cap; otherwise the result is clamped
        /// to 0..MaxLing, so 90 plus 20 with a cap of 100 gives 100.
        /// </summary>
        public void AddLing(float v)
        {
            float max = MaxLing;
            if (v > 0 && LingV >= max)
            {
                return;
            }
            LingV = Mathf.Clamp(LingV + v, 0, max);
            if (def.Ling != null && def.Ling.LvUpNeedLing > 0 )
            {
                if(LingV >= def.Ling.LvUpNeedLing)
                {
                }
            }
        }

        /// <summary>
        /// Does nothing when the count is unchanged. For 5 to 3, up is -2: Lock gets the new total
        /// but CMDLock does not, the subclass and listeners see -2, and a result of 0 removes the
        /// thing instead of refreshing its container's lock.
        /// </summary>
        public void ChangeCount(int c,bool del = false)
        {
            if(Count == c)
            {
                return;
            }
            int up = c - Count;
            Count = c;
            // The del argument is passed inverted as the second ChangeTotalCount argument.
            Lock.ChangeTotalCount(Count, !del);
            if (up > 0)
            {
                CMDLock.ChangeTotalCount(Count, !del);
            }

            OnChangeCount(up);
            if(Count == 0)
            {
                ThingMgr.Instance.RemoveThing(this);
            }
            else if (SpaceThing != null)
            {
                SpaceThing.UpdateLock();
            }

            if(EventOnCountChange != null)
            {
                EventOnCountChange(this, up);
            }

            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
        }

        protected virtual void OnChangeCount(int c)
        {
        }
        /// <summary>
        /// Swaps the def at runtime: a fresh TagData drops earlier tags, Hp refills to at least 1,
        /// "_Rate" and ling restart from the new def and the collider is rebuilt. It does not
        /// create a lua class or set BurningPoint the way Init does, and it calls OnInit with load
        /// set to true.
        /// </summary>
        public void ChangeDef(ThingDef def)
        {
            TagData = new TagData(this);


            this.def = def;
            if (def.Tags != null && def.Tags.Count > 0)
            {
                foreach (var v in def.Tags)
                {
                    TagData.SetTag(v.Name, v.Level);
                }
            }

            this.Hp = Mathf.Max(MaxHp, 1);
            TagData.SetTag("_Rate", def.Rate);
            if (def.Ling != null && def.Ling.LingNum > 0)
            {
                LingV = def.Ling.LingNum * Count;
            }
            if (def.Collider != null)
            {
                InitCollider(def.Collider);
            }
            OnInit(def, true);
        }

        /// <summary>
        /// ID must be set before this runs, because the lock owner IDs are copied from it. On load,
        /// Hp, rate and ling are left as restored from the save data; on a fresh init, Hp starts at
        /// max(MaxHp, 1) so a def without hit points still starts alive.
        /// </summary>
        public void Init(ThingDef def,bool load = false)
        {
            if (Lock != null)
            {
                Lock.OwenerID = ID;
            }
            if (CMDLock != null)
            {
                CMDLock.OwenerID = ID;
            }
            TagData = new TagData(this);
            if (def.Flammability != null && !load)
            {
                BurningPoint = def.Flammability.BurningPoint;
            }

            // def must be assigned before MaxHp is read below, because MaxHp falls back to
            // def.MaxHitPoints.
            this.def = def;
            if (!string.IsNullOrEmpty(def.ClassName))
            {
                luaclass = new ThingClassBase();
                luaclass.Init(this);
            }

            if (def.Tags != null && def.Tags.Count > 0)
            {
                foreach (var v in def.Tags)
                {
                    TagData.SetTag(v.Name, v.Level);
                }
            }
            if (def.Collider != null)
            {
                InitCollider(def.Collider);
            }

            if (!load)
            {
                this.Hp = Mathf.Max(MaxHp, 1);
                TagData.SetTag("_Rate", def.Rate);
                TempRate = def.Rate;
                if (def.Ling != null && def.Ling.LingNum > 0)
                {
                    LingV = def.Ling.LingNum * Count;
                }
            }

            OnInit(def, load);
        }

        /// <summary>
        /// The grid pattern is taken for the current Dir, so the shape matches the rotation at the
        /// moment of this call.
        /// </summary>
        private void InitCollider(ThingColliderData colddata)
        {
            ColliderData = new CollierData();

            int[,] grids = colddata.GetGridsData(Dir);
            ColliderData.Init(grids, colddata.Offset);
        }

        /// <summary>
        /// Computed once from the collider at the current Key and cached; without a collider it
        /// returns null, which SetupObstacle treats as "nothing to block".
        /// </summary>
        protected virtual List<int> GetObstacle()
        {
            if (ColliderData == null)
            {
                return null;
            }
            if (m_lisObstacles == null || m_lisObstacles.Count == 0)
            {
                m_lisObstacles = ColliderData.GetObstacle(Key);
            }
            return m_lisObstacles;
        }

        /// <summary>
        /// A custom name set through SetName wins, then def.ThingName, then def.Name.
        /// </summary>
        public virtual string GetName()
        {

            if (!string.IsNullOrEmpty(m_szName))
            {
                return m_szName;
            }
            string keyName = def.Name;
            if (!string.IsNullOrEmpty(def.ThingName))
            {
                keyName = def.ThingName;
            }
            return keyName;
        }

        public virtual string GetDesc()
        {
            if (!string.IsNullOrEmpty(m_sDesc))
            {
                return m_sDesc;
            }
            return def.Desc;
        }



        public virtual string GetModPath()
        {
            if (!string.IsNullOrEmpty(m_sMod))
            {
                return m_sMod;
            }
            return def.ModPath;
        }

        /// <summary>
        /// Custom equipment model first, then the def's equipment model path, else null for things
        /// that cannot be equipped.
        /// </summary>
        public virtual string GetEquptMod()
        {
            if (!string.IsNullOrEmpty(m_sEqMod))
            {
                return m_sEqMod;
            }
            else if (def.Item != null && def.Item.Equip != null)
            {
                return def.Item.Equip.ModPath;
            }
            return null;
        }

        /// <summary>
        /// Subtracts the walk cost added by SetupObstacle for every stored cell: 100 by default, 4
        /// for Slow, 16 for Across, 32 for ThrowOver. It also clears the minimap points and any
        /// shadow, and drops the cached key list so the next placement recomputes it.
        /// </summary>
        protected void RemoveObstacle()
        {
            if (m_lisLastObstacle != null && m_lisLastObstacle.Count > 0)
            {
                int num = 100;
                if (def.ColliderKind == g_emColliderKind.Slow)
                {
                    num = 4;
                }
                if (def.ColliderKind == g_emColliderKind.Across)
                {
                    num = 16;
                }
                if (def.ColliderKind == g_emColliderKind.ThrowOver)
                {
                    num = 32;
                }
                for (int i = 0; i < m_lisLastObstacle.Count; i++)
                {
                    map.AddNodeWalkCost(m_lisLastObstacle[i], -num);
                    if (ThingType == g_emThingType.Building)
                    {
                        MapRender.Instance.MiniMap.SetPoint(m_lisLastObstacle[i], MiniMapRender.MiniMapType.None);
                    }
                    if (ThingType == g_emThingType.Plant && def.Plant.CanMakeRoom > 0)
                    {
                        MapRender.Instance.MiniMap.SetPoint(m_lisLastObstacle[i], MiniMapRender.MiniMapType.None);
                    }
                }
                m_lisLastObstacle.Clear();
            }
            if (def.CastShadow > 0 && m_bSetShadow)
            {
                CastOrCleanShadow(true);
                m_bSetShadow = false;
            }
            m_lisObstacles = null;
        }


        protected List<int> m_lisLastObstacle = new List<int>();
        

        /// <summary>
        /// Starts with RemoveObstacle so costs do not stack when the thing is set up again, then
        /// casts the shadow and adds the per-cell cost; a Slow building covering two cells adds 4
        /// to each of them.
        /// </summary>
        protected void SetupObstacle()
        {
            RemoveObstacle();

            if (def.CastShadow > 0 && !m_bSetShadow)
            {
                CastOrCleanShadow();
                m_bSetShadow = true;
            }
            List<int> obspos = GetObstacle();
            if (obspos == null)
            {
                return;
            }
            for (int i = 0; i < obspos.Count; i++)
            {
                int key = obspos[i];
                int num = 100;
                if (def.ColliderKind == g_emColliderKind.Slow)
                {
                    num = 4;
                }
                if (def.ColliderKind == g_emColliderKind.Across)
                {
                    num = 16;
                }
                if (def.ColliderKind == g_emColliderKind.ThrowOver)
                {
                    num = 32;
                }
                map.AddNodeWalkCost(key, num);
                m_lisLastObstacle.Add(key);
                if (def.Type == g_emThingType.Building)
                {
                    // A building placed over a plant that is still growing removes that plant.
                    Thing thing = map.Things.GetThingAtGrid(key, g_emThingType.Plant);
                    PlantThing pt = thing as PlantThing;
                    if (pt != null)
                    {
                        if (pt.PlantState == g_emPlantState.Grow)
                        {
                            ThingMgr.Instance.RemoveThing(pt);
                        }
                    }
                    // Room-making buildings appear as walls on the minimap, other buildings as
                    // buildings.
                    if (def.Building.CanMakeRoom > 0)
                    {
                        MapRender.Instance.MiniMap.SetPoint(key, MiniMapRender.MiniMapType.Wall);
                    }
                    else
                    {
                        MapRender.Instance.MiniMap.SetPoint(key, MiniMapRender.MiniMapType.Building);
                    }

                }
                if (ThingType == g_emThingType.Plant && def.Plant.CanMakeRoom > 0)
                {
                    MapRender.Instance.MiniMap.SetPoint(key, MiniMapRender.MiniMapType.Mine);
                }
            }
        }

        /// <summary>
        /// Handles two independent ling effects: an area effect scaled by absolute quality
        /// (AddionLing 10 at quality 0.8 gives 8), with its radius passed as AddionRadius minus 1,
        /// and a point ling source on the own key whose ID is kept for removal.
        /// </summary>
        protected void SetLing(bool remove = false)
        {
            if (def.Ling == null)
            {
                return;
            }
            if (def.Ling.AddionLing != 0)
            {
                if (!remove)
                {
                    m_cLingAddSource = map.Effect.AddEffectSource(Key, 
                        g_emMapEffectKind.LingAddion, 
                        def.Ling.AddionLing* Mathf.Abs(GetQuality()), 
                        def.Ling.AddionFailing, 
                        def.Ling.AddionFailRadius, 
                        def.Ling.AddionRadius - 1,
                        CreateTime);
                }
                else if (m_cLingAddSource != null)
                {
                    map.Effect.RemoveEffectSource(m_cLingAddSource);
                    m_cLingAddSource = null;
                }
            }
            if (def.Ling.LingSource > 0)
            {
                if (!remove)
                {
                    m_nLingSourceID = map.Ling.AddLingSource(new List<int>(){Key}, def.Ling.LingSource);
                }
                else
                {
                    map.Ling.RemoveLingSource(m_nLingSourceID);
                }
            }
        }

        /// <summary>
        /// Nothing happens without element data or with a scale of 0 or less, so a flower at grow
        /// level 0 gets no element source.
        /// </summary>
        protected void SetElement(bool remove = false,float scale = 1)
        {
            if (def.Element == null || scale <= 0)
            {
                return;
            }
            if (remove)
            {
                if (ElementSource != null)
                {
                    map.Effect.RemoveEffectSource(ElementSource);
                }
                ElementSource = null;
            }
            else
            {
                g_emElementKind elementKind = def.Element.Kind;
                if (elementKind == g_emElementKind.None)
                {
                    elementKind = ElementKind;
                }
                if (elementKind == g_emElementKind.None)
                {
                    return;
                }
                // Returns early when the quality-scaled power is zero, so a thing without power
                // adds no source.
                float v = ElementPower * Mathf.Abs(GetQuality());
                if (v == 0)
                {
                    return;
                }
                // The effect kind is Ganling offset by the element's enum value minus one, so the
                // order of g_emElementKind and g_emMapEffectKind must stay aligned.
                ElementSource = map.Effect.AddEffectSource(Key, g_emMapEffectKind.Ganling + (int)elementKind - 1,
                    ElementPower * scale,
                    def.Element.Failing,
                    def.Element.FailRadius,
                    def.Element.Radius - 1);
            }
        }

        /// <summary>
        /// Items destroyed this way give back a tenth of their ling to the map, capped at 50: LingV
        /// 300 gives 30, LingV 800 gives 50. This runs before PickUp because PickUp sets Key to 0.
        /// </summary>
        public void Destroy(bool npcdestroy = false)
        {
            if(npcdestroy == true)
            {
                if(def.Type == g_emThingType.Item)
                {
                    map.Ling.AddLing(Key,Mathf.Min(50,LingV / 10));
                }
            }
            
            // PickUp takes the thing off the map before it is marked invalid and before listeners
            // and owned objects are torn down.
            PickUp();
            IsValid = false;
            if(EventOnDestroy != null)
            {
                EventOnDestroy(this);
            }
            if (FightBody != null)
            {
                FightBody.Destroy();
                FightBody = null;
            }
            MsgMgr.Instance.RemoveMsgByThing(this);
            if (luaclass != null)
            {
                luaclass.Destory();
                luaclass = null;
            }
            OnDestroy();
        }

        /// <summary>
        /// Called once per tick with the elapsed time; fire handling runs only while the thing is
        /// placed, working, alive and not hidden.
        /// </summary>
        public void Step(float dt)
        {
            if (AtG && FightBody != null)
            {
                FightBody.Step(dt);
            }
            //检查火灾
            if (AtG && CheckWorkingAfterPutdown() && !IsDeath && !IsHide)
            {
                if (def.Flammability != null && Flammability > 0 && !GameMain.Instance.TeachMode)
                {
                    int ring = map.Spread.GetSpreadPower(Key,g_emSpreadKind.Fire);
                    if (ring > 0)
                    {
                        // Fire damage grows with spread strength: strength 2 over 0.5 seconds
                        // deals 2*4*0.5 = 4.
                        ReduceDamage(ring * 4 * dt, null, g_emElementKind.None, g_emDamageSource.Fire);

                        // Checked again because the damage above may have killed the thing and
                        // taken it off the ground.
                        if (AtG)
                        {
                            if (ThingType == g_emThingType.Plant)
                            {
                                ((this as PlantThing).View).OnFire();
                            }
                            else if (ThingType == g_emThingType.Building)
                            {
                                BuildingThing bt = this as BuildingThing;
                                bt.View.OnFire();
                            }
                        }
                    }
                    else
                    {
                        // Ignition is tested at most once every 60 world seconds, and only in
                        // clear weather; firecheck is updated only when the thing has flammability
                        // and a burning point.
                        if (!GameMain.Instance.NoBurning && world.TolSecond - firecheck >= 60)
                        {
                            if (world.Weather.CurWeather == g_emWeatherKind.None)
                            {
                                if (Flammability > 0 && BurningPoint != 0)
                                {
                                    firecheck = world.TolSecond;

                                    TerrainDef terdef = map.Terrain.GetTerrain(Key);
                                    // Things standing on water never start a fire themselves.
                                    if (!terdef.IsWater)
                                    {
                                        float temp = map.GetTemperature(Key);
                                        if (temp > BurningPoint)
                                        {
                                            // A thing hotter than its burning point catches fire
                                            // with probability equal to its Flammability.
                                            if (World.RandomRate(Flammability))
                                            {
                                                map.Spread.SetSpread(Key, g_emSpreadKind.Fire, 1);
                                            }
                                        }
                                    }
                                      
                                }
                            } 
                        }
                       
                    }
                }
            }
            // Lua and subclass step errors are logged so one failing thing does not stop the
            // caller's update loop.
            try
            {
                if (luaclass != null)
                {
                    luaclass.Step(dt);
                }
                OnStep(dt);
            }
            catch (Exception ex)
            {
                KLog.Err(ex.ToString());
            }
        }

        /// <summary>
        /// The grid key is derived from the world position, so Pos keeps the exact point while Key
        /// snaps to the cell containing it.
        /// </summary>
        public void SetPostion(Vector3 pos, bool nodraw = false)
        {
            if (pos == Pos)
            {
                return;
            }

            Pos = pos;

            SetKey(map.World.Position2GridKey(pos));

            // Drawing is skipped during world loading and for things whose def is not visual;
            // AfterLoad draws explicitly instead.
            if (!nodraw && def.VisualAble > 0)
            {
                if (!WorldMgr.Instance.IsLoading)
                {
                    Draw();
                }
            }

        }

        /// <summary>
        /// Must run after LoadSaveData, which stores tempdata; it is released once OnAfterLoad has
        /// read it.
        /// </summary>
        public void AfterLoad()
        {
            if (Bag != null)
            {
                Bag.AfterLoad(this);
            }
            if (AtG)
            {
                Vector3 savepos = Pos;
                // Forces a re-placement at the saved key so SetKey registers the thing with the
                // map and restarts its effects; this also snaps Pos to the grid.
                SetPostion(Key, true);
                if (def.Type == g_emThingType.Npc)
                {
                    // Npcs keep their exact saved position rather than the grid centre.
                    Pos = savepos;
                }
                if (def.Type != g_emThingType.Npc)
                {
                    Draw();
                }
                
            }
            if (luaclass != null)
            {
                luaclass.AfterLoad();
            }
            // Reads "_Rate" back into the TempRate cache after the tags have been restored.
            TempRate = Rate;
            OnAfterLoad(tempdata);
            tempdata = null;
        }

        protected virtual void OnAfterLoad(SL_Thing data)
        {
        }


        /// <summary>
        /// Returns early when already on this key unless must is set. With udpatepos false Pos
        /// keeps its value unless it is still zero.
        /// </summary>
        public void SetPostion(int gridkey, bool must = false,bool udpatepos = true)
        {
            if (Key == gridkey && !must)
            {
                return;
            }

            try
            {
                SetKey(gridkey, must);
                if (udpatepos || Pos == Vector3.zero)
                {
                    Pos = GridMgr.Inst.Grid2Postion(Key);
                }
               
                if (def.VisualAble > 0)
                {
                    if (!WorldMgr.Instance.IsLoading)
                    {
                        Draw();
                    }
                }
            }
            catch (Exception ex)
            {
                KLog.Err(ex.ToString());
                ThingMgr.Instance.RemoveThing(this,true);
            }
        }

        /// <summary>
        /// Does nothing for things not on the ground. Otherwise it undoes placement: map
        /// registration, obstacles and effects, container count, roof, fight and lua state, then
        /// the drawing, and finally resets Key to 0.
        /// </summary>
        public void PickUp()
        {
            if (!AtG)
            {
                return;
            }
            map.Things.RemoveThing(this);
            AtG = false;

            if (CheckWorkingAfterPutdown())
            {
                DoStopWorking();
            }

            if (SpaceThing != null) 
            {
                // Only a non-empty stack is taken back out of the container before the link is
                // cleared.
                if (Count > 0)
                {
                    SpaceThing.PickOutThing(Count);
                }
                SpaceThing = null;
            }
            if (!string.IsNullOrEmpty(RoofDef))
            {
                RoofDef = null;
                ShowRoof();
            }
            if(FightBody != null)
            {
                FightBody.OnPickUp();
            }
            if (luaclass != null)
            {
                luaclass.PickUp();
            }
            OnPickUp();

            ClearDraw();
            Key = 0;
            m_bFrishRender = false;
        }

        protected virtual void OnChangeKey(int old)
        {

        }

        /// <summary>
        /// A thing not on the ground gets Key -1 first, so the equality check below cannot skip its
        /// first placement.
        /// </summary>
        private void SetKey(int key,bool must = false)
        {
            if (!AtG)
            {
                Key = -1;
            }
            if(Key==key && !must)
            {
                return ;
            }

            int old = Key;
            Key = key;

            // Key 0 is excluded from LastWalkable, matching the value PickUp leaves behind.
            if (map.CheckGridWalkAble(Key) && key != 0)
            {
                LastWalkable = Key;
            }

            // First placement, or a forced one, runs the put-down sequence; a placed thing moving
            // to another key only gets OnMoved.
            if (!AtG || must)
            {
                // CreateTime is the world time of placement, kept from the save while loading;
                // SetLing passes it to the ling effect.
                if(!WorldMgr.Instance.IsLoading)
                    CreateTime = world.TolSecond;
                if (ThingType != g_emThingType.Building)
                {
                    if (CheckWorkingAfterPutdown())
                    {
                        DoPreWorking();
                    }
                }

                if (ThingType != g_emThingType.Npc)
                {
                    if (FightBody != null)
                    {
                        FightBody.OnPutDown();
                    }
                }
                if (luaclass != null)
                {
                    luaclass.PutDown();
                }

                OnPutToGround();
                map.Things.AddThing(this);
                if (!WorldMgr.Instance.IsLoading)
                {
                    if (!string.IsNullOrEmpty(def.BindWeather))
                    {
                        world.Weather.BeginWeather(def.BindWeather, true, ID);
                    }
                }
                // AtG is set only after AddThing and the put-down hooks, so code running inside
                // them still sees the thing as not placed.
                AtG = true;
            }
            else
            {
                OnMoved();
            }
            map.Things.UpdateThingKey(this, old);
            OnChangeKey(old);
            // Heat and light are re-created at the new key when it changed; both setters drop
            // their old source first.
            if(old!=Key)
            {
                if(CheckWorkingAfterPutdown())
                {
                    SetHeat(false);
                    SetLight(false);
                }
            }
        }

        protected virtual void OnPutToGround()
        {
        }

        protected virtual void OnPickUp()
        {
        }

        /// <summary>
        /// OnDraw gets true for the first draw after creation, ClearDraw or PickUp, and false for
        /// redraws.
        /// </summary>
        public void Draw()
        {
            OnDraw(!m_bFrishRender);
            LastRenderKey = Key;
            if (!m_bFrishRender)
            {
                m_bFrishRender = true;
            }
        }

       
        public void ClearDraw()
        {
            OnClearDraw();
            m_bFrishRender = false;
        }

        /// <summary>
        /// Returns the first existing command of this type if it is still valid. For TreatHim and
        /// MoveToBed, more than 100 existing commands get m_bDebugRemove set before a new one is
        /// added.
        /// </summary>
        public Command AddCommandIfNotExist(string type,params object[] param)
        {
            List<Command> cs = CheckCommand(type,true);
            if(cs!=null && cs.Count > 0)
            {
                var c = cs[0];
                if (c.IsValid())
                {
                    return c;
                }
            }
            if (type == "TreatHim" || type == "MoveToBed")
            {
                if (cs != null && cs.Count > 100)
                {
                    foreach (var tv in cs)
                    {
                        if (tv != null)
                        {
                            tv.m_bDebugRemove = true;
                        }
                    }
                }
            }
            return AddCommand(type, param);
        }

        public void RemoveCommand(string type,bool debug = false)
        {
            CommandMgr.Instance.RemoveCommandByThing(this, type, debug);
        }

        public Command AddCommand(string type, params object[] param)
        { 
            return CommandMgr.Instance.AddCommand(type, this, param);
        }

        public List<Command> CheckCommand(string type, bool checkcount = false)
        {
            return CommandMgr.Instance.CheckCommand(type, this, checkcount);
        }

        /// <summary>
        /// keep is relative and is stored as an absolute world time, so keep 5 at second 100
        /// becomes 105; a keep of 0 or less leaves Keep unset.
        /// </summary>
        public CommandSimpleAction AddSimpleActionCommand(float dt, string ani, string dec,string flag = null,float keep = 0,Command bindcmd = null,int maxcount = 0,string icon = null,string cmdname = "SimpleAction")
        {
            var c = CommandMgr.Instance.AddCommand(cmdname, this, maxcount) as CommandSimpleAction;
            c.Dt = dt;
            c.Ani = ani;
            c.Dec = dec;
            c.Flag = flag;
            c.Icon = icon;
            if (keep > 0)
            {
                c.Keep = keep + world.TolSecond;
            }
            if (bindcmd != null)
            {
                c.bingcmd = bindcmd.ID;
            }
            return c;
        }

        /// <summary>
        /// Returns the first non-null valid command of the type, or null when there is none.
        /// </summary>
        public Command CheckCommandSingle(string type, bool checkcount = false)
        {
            var re = CommandMgr.Instance.CheckCommand(type, this, checkcount);
            if (re == null || re.Count == 0)
            {
                return null;
            }
            foreach(var v in re)
            {
                if(v != null)
                {
                    if (v.IsValid())
                    {
                        return v;
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// Base things work whenever placed; this gates DoPreWorking, DoStopWorking, the move-time
        /// heat and light refresh and the fire checks.
        /// </summary>
        public virtual bool CheckWorkingAfterPutdown()
        {
            return true;
        }

        /// <summary>
        /// Obstacles are placed first, then ling, element, heat and light. A high plant scales its
        /// element by grow level times 0.1, so level 7 gives 0.7.
        /// </summary>
        protected void DoPreWorking()
        {
            SetupObstacle();
            SetLing();
            //鲜花的灵气是按开花度*0.1衰减的
            float v = 1;
            if (ThingType == g_emThingType.Plant && def.GrowAble > 0 && def.Plant.Kind == g_emPlantKind.HighPlant)
            {
                PlantThing pt = this as PlantThing;
                int s = pt.GrowProgresLevel;
                v = s * 0.1f;
            }
            SetElement(false,v);
            SetHeat();
            SetLight();
            // Glowing plants whose def has no light of their own get a fixed default light passed
            // in as the fallback.
            if (ThingType == g_emThingType.Plant && (this as PlantThing).GlowPlant && def.Light == null)
            {
                SetLight(false, new LightData() { Value = 40f, Radius = 3, Failing = 0.6f, FailRadius = 0, Color = "#1EE1F2A7" });
            }
        }

        /// <summary>
        /// Reverses DoPreWorking and removes every source it added.
        /// </summary>
        protected void DoStopWorking()
        {
            
            SetLing(true);
            SetElement(true);
            RemoveObstacle();
            SetHeat(true);
            SetLight(true);
        }


        /// <summary>
        /// Removing when no source exists does nothing, since the add branch needs remove false.
        /// Adding drops the old source first.
        /// </summary>
        public void SetHeat(bool remove = false)
        {
            if (remove && m_cHeatSource != null)
            {
                map.Effect.RemoveEffectSource(m_cHeatSource);
                m_cHeatSource = null;
                return;
            }
            if (!remove)
            {
                if (m_cHeatSource != null)
                {
                    SetHeat(true);
                }
                HeatData hd = null;
                float v = 0;
                if (def.Heat != null)
                {
                    hd = def.Heat;
                    v = hd.Value;
                }
                if (StuffDef != null && StuffDef.Heat != null)
                {
                    
                    if (hd == null)
                    {
                        hd = StuffDef.Heat;
                        v = hd.Value;
                    }
                    else
                    {
                        v = Mathf.Max(v, StuffDef.Heat.Value);
                    }
                    // Material heat is scaled by stack size over 4: def 20, material 30 and
                    // StuffCount 8 give 30*8/4 = 60, while StuffCount 0 counts as 1 and gives 7.5.
                    v *= Mathf.Max(1,(float)StuffCount) / (float)4;
                }

                if (hd == null || v == 0)
                {
                    return;
                }

                // The final strength is also scaled by absolute quality; like ling and element,
                // the radius is passed minus 1.
                m_cHeatSource = map.Effect.AddEffectSource(Key, g_emMapEffectKind.Tempture, v * Mathf.Abs(GetQuality()), hd.Failing, hd.FailRadius, hd.Radius - 1);
            }
        }

        /// <summary>
        /// Light data comes from the def, then the material (the larger value wins when both
        /// exist), and the light argument is used only when neither has any.
        /// </summary>
        public void SetLight(bool remove = false, LightData light = null)
        {
            if (remove && LightSource != null)
            {
                map.Effect.RemoveEffectSource(LightSource);
                LightSource = null;
                return;
            }
            if (!remove)
            {
                LightData hd = null;
                float v = 0;
                if (def.Light != null)
                {
                    hd = def.Light;
                    v = hd.Value;
                }
                if (StuffDef != null && StuffDef.Light != null)
                {
                    if (hd == null)
                    {
                        hd = StuffDef.Light;
                        v = hd.Value;
                    }
                    else
                    {
                        v = Mathf.Max(v, StuffDef.Light.Value);
                    }
                }
                if (hd == null && light != null)
                {
                    hd = light;
                    v = hd.Value;
                }

                if (hd == null || v == 0)
                {
                    return;
                }
                if (LightSource != null)
                {
                    SetLight(true);
                }
                
                // Unlike heat, the radius is passed unchanged; the colour is stored for renderers.
                LightSource = map.Effect.AddEffectSource(Key, g_emMapEffectKind.Light, v * Mathf.Abs(GetQuality()), hd.Failing, hd.FailRadius, hd.Radius);
                LightColor = hd.Color;
            }
        }

      
        /// <summary>
        /// Sets up a crafted thing from its main material and costs; it ends by filling Hp to the
        /// final MaxHp, after the subclass hook.
        /// </summary>
        public void InheritDataFromMade(ThingDef stuff, int stuffcount, float addling, List<ItemGroup> costitem = null,float Qualityadd = 0)
        {
            StuffDef = stuff;
            if (def.Flammability != null)
            {
                // BurningPoint is reset to the def value here and the material bonus is added on
                // top of it further down.
                BurningPoint = def.Flammability.BurningPoint;
            }
            m_fFlammability = Mathf.Clamp((def.Flammability != null ? def.Flammability.Flammability : 0) + (stuff != null && stuff.Item.BeMaterial != null ? stuff.Item.BeMaterial.FlammabilityWhenBeMain : 0), 0, 1);
            m_nBeauty = stuff != null && stuff.Item.BeMaterial != null ? stuff.Item.BeMaterial.BeautyWhenBeMain : def.Beauty;
            Rate = stuff != null && stuff.Item.BeMaterial != null ? stuff.Item.BeMaterial.RateWhenBeMain : def.Rate;
            // Material hit points scale with the amount used: def 100, 5 per unit and 4 units give
            // 120.
            m_nMaxHp = def.MaxHitPoints + (stuff != null && stuff.Item.BeMaterial != null ? stuff.Item.BeMaterial.MaxHitPointsPerNum : 0) * stuffcount;
            BurningPoint = (stuff != null && stuff.Item.BeMaterial != null && def.Flammability != null ? stuff.Item.BeMaterial.BurningPointWhenBeMain : 0) + BurningPoint;
            if (def.Ling != null)
            {
                LingV = def.Ling.LingNum;
            }
            AddLing(addling);

            if (costitem != null)
            {
               
                //计算材料贡献的额外的hp
                for (int i=0;i< costitem.Count; i++)
                {
                    ThingDef tt = ThingMgr.Instance.GetDef(g_emThingType.Item,costitem[i].Name);
                    // Each cost item adds its per-unit hit points times its count, or 1 per unit
                    // without material data; 3 units at 5 each add 15.
                    m_nMaxHp += (tt.Item.BeMaterial != null ? tt.Item.BeMaterial.MaxHitPointsPerNum : 1) * costitem[i].Count;
                }
            }

            //获得品质
            if (stuff != null &&  stuff.Item != null && stuff.Item.BeMade != null)
            {
                Qualityadd += stuff.Item.BeMade.Quality;
            }
            if (addling > 0)
            {
                // Extra ling raises quality by a hundredth per 100 ling, capped at 0.3: 500 ling
                // adds 0.05.
                Qualityadd += Mathf.Clamp(addling / 100 * 0.01f, 0, 0.3f);
            }
            Quality = Mathf.Clamp(Qualityadd, 0, 1);
            StuffCount = stuffcount;
            OnInheritFromStuff(stuff,stuffcount,costitem);
            Hp = MaxHp;
        }


        /// <summary>
        /// An empty RoofDef clears the roof tile (not while loading); otherwise the roof def's tile
        /// is drawn, tinted by the roof material unless the building def disables colouring.
        /// </summary>
        public void ShowRoof()
        {
            if (string.IsNullOrEmpty(RoofDef))
            {
                if (!WorldMgr.Instance.IsLoading)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, Key, 0, 0);
                    OnShowRoof(false);
                }
            }
            else
            {
                ThingDef d = ThingMgr.Instance.GetDef(g_emThingType.Building, RoofDef);
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingRoof, Key, 0, d.TileID);
                if (!string.IsNullOrEmpty(RoofStuff) && d.Building.NoColour == 0)
                {
                    MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingRoof, Key, 0, ThingMgr.Instance.GetDef(g_emThingType.Item, RoofStuff).Item.BeMaterial.ColorWhenBeRoof);
                }
                else
                {
                    MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingRoof, Key, 0, Color.white);
                }

                OnShowRoof(true);
            }
        }


        protected virtual void OnInheritFromStuff(ThingDef stuff, int stuffcount, List<ItemGroup> costitem,bool makeart = true)
        {
        }

        public virtual string GetDebugLog()
        {
            return string.Format("[{0}]{1} Gird:{2} Count:{3} Hp:{4}", ID, def.Name, Key, Count, Hp);
        }

        /// <summary>
        /// The element area display is shown only for things with an element source while the
        /// world's Fengshui flag is on; OnSelected then updates IsSelected.
        /// </summary>
        public void Selected(bool select = true)
        {
            if (IsSelected == select)
            {
                return;
            }
            if(ElementSource != null && world.Fengshui)
            {
                if (select)
                {
                    ElementArea = ResourceLoader.Inst.NewGameObject("ElementArea","");
                    ElementArea.GetComponent<ElementAreaShow>().Show(this);
                }
                else
                {
                    ResourceLoader.Inst.Recycle(ElementArea);
                    ElementArea = null;
                }
            }
            OnSelected(select);
        }

        private GameObject ElementArea;


        protected GameObject SelectObj;

        /// <summary>
        /// The selection marker is spawned at the current Pos and does not follow later moves;
        /// deselecting recycles it.
        /// </summary>
        public virtual void OnSelected(bool select = true)
        {
            if (select)
            {
                if (SelectObj == null)
                {
                    SelectObj = ResourceLoader.Inst.NewGameObject("SelectObj", "");
                    SelectObj.transform.position = Pos;
                }
            }
            else
            {
                ResourceLoader.Inst.Recycle(SelectObj);
                SelectObj = null;
            }
            IsSelected = select;
        }

        public virtual void OnRot(g_emThingDir dir)
        {
        }
        protected virtual void OnMoved()
        {
        }
        public virtual void OnInit(ThingDef def, bool load = false)
        {   
        }

        public virtual void OnShowRoof(bool v)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnStep(float dt)
        {
        }
        //如果需要更改表现，则重写这儿
        public virtual void OnDraw(bool frist)
        {
            
        }

        public virtual void OnClearDraw()
        {
        }

        public virtual void Render(float dt)
        {
        }

        protected virtual void OnAddHp(float value)
        {
        }

        protected virtual void OnEnterRoom(AreaRoom room)
        {
        }


        protected virtual void OnLeaveRoom()
        {
        }

        /// <summary>
        /// World time of the last ignition check, used by Step to space checks 60 seconds apart.
        /// </summary>
        private float firecheck;

        public CollierData ColliderData { get; private set; }

        public TagData TagData { get ; private set; }

        

        private Map _map;
        /// <summary>
        /// World.Instance.map is looked up on first access and cached for this thing's lifetime.
        /// </summary>
        public Map map
        {
            get
            {
                if (_map == null)
                {
                    _map = World.Instance.map;
                }
                return _map;
            }
        }

        private World _world;
        public World world
        {
            get
            {
                if (_world == null)
                {
                    _world = World.Instance;
                }
                return _world;
            }
        }

        public Thing()
        {
        }

        /// <summary>
        /// A new thing starts off the ground with a stack of 1, locks of total 1 and priority 1.
        /// The parameterless constructor sets none of these, and Init checks the locks for null.
        /// </summary>
        public Thing(g_emThingType type, Map _map,g_emThingDir _dir = g_emThingDir.Down)
        {
            Dir = _dir;
            this.IsValid = true;
            this.ThingType = type;
            this.AtG = false;
            this.Count = 1;
            Lock = new LockTool(1, this);
            CMDLock = new LockTool(1, this);
            Priority = 1;
        }

        /// <summary>
        /// Cleaning falls back to the cells stored at the last setup when the obstacle list is
        /// empty; things without collider cells cast or remove a shadow on their own key, tagged
        /// with their ID.
        /// </summary>
        public virtual void CastOrCleanShadow(bool clean = false)
        {
            
            List<int> obspos = GetObstacle();
            if (clean)
                if (obspos == null || obspos.Count == 0)
                    obspos = m_lisLastObstacle;
  
            if (obspos == null || obspos.Count == 0)
            {
                if (!clean)
                {
                    MapRender.Instance.Shadow.AddGridShadow(Key, ID, def.ShadowSize.x, def.ShadowSize.y);
                }
                else
                {
                    MapRender.Instance.Shadow.RemoveGridShadow(Key, ID);
                }
            }
            else
            {
                for (int i = 0; i < obspos.Count; i++)
                {
                    if (!clean)
                    {
                        MapRender.Instance.Shadow.AddGridShadow(obspos[i], ID, def.ShadowSize.x, def.ShadowSize.y);
                    }
                    else
                    {
                        MapRender.Instance.Shadow.RemoveGridShadow(obspos[i], ID);
                    }

                }
            }
        }

        protected virtual void OnGetSaveData(SL_Thing rs)
        {
        }

        protected virtual void OnLoadSaveData(SL_Thing rs)
        {
        }

        /// <summary>
        /// Fields are written in a fixed order that LoadSaveData reads back in the same order, so
        /// both methods must change together; Npcs append their exact x and y.
        /// </summary>
        public override SL_Thing GetSaveData()
        {
            SL_Thing re = new SL_Thing();
            // The cached TempRate is written, not the "_Rate" tag itself.
            re.Rate = TempRate;
            if(AtRoom != null)
            {
                re.AtRoomID = AtRoom.ID;
            }
            re.SetInt(ID);
            re.SetInt(Count);
            re.SetInt(Key);
            re.SetInt((int)ThingType);
            re.SetInt(IsValid ? 1 : 0);
            re.SetInt(AtG ? 1 : 0);
            re.SetInt((int)Dir);
            re.SetFloat(Hp);
            re.SetString(RoofDef);
            re.SetInt(m_SpaceID);
            re.SetFloat(LingV);
            re.SetFloat(Quality);
            re.SetFloat(m_fFlammability);
            re.SetInt(m_nBeauty);
            re.SetFloat(m_nMaxHp);
            re.SetString(m_szName);
            re.SetInt(LastWalkable);
            if (def.Type == g_emThingType.Npc)
            {
                re.SetFloat(Pos.x);
                re.SetFloat(Pos.y);
            }
            if (luaclass != null)
            {
                re.lua = luaclass.GetSaveData();
            }
            OnGetSaveData(re);
            return re;
        }

        /// <summary>
        /// Restores the positional fields first; the def must already be set, otherwise loading
        /// stops after them.
        /// </summary>
        public override void LoadSaveData(SL_Thing data)
        {
            if(data.AtRoomID > 0)
            {
                AtRoom = AreaMgr.Instance.FindAreaByID(data.AtRoomID) as AreaRoom;
            }
            ID = data.GetInt();
            Count = data.GetInt();
            Key = data.GetInt();
            ThingType = (g_emThingType)data.GetInt();
            IsValid = data.GetInt() == 1;
            AtG = data.GetInt() == 1;
            Dir = (g_emThingDir)data.GetInt();
            Hp = data.GetFloat();
            RoofDef = data.GetString();
            m_SpaceID = data.GetInt();
            LingV = data.GetFloat();
            Quality  = data.GetFloat();
            m_fFlammability = data.GetFloat();
            m_nBeauty = data.GetInt();
            m_nMaxHp = data.GetFloat();
            m_szName = data.GetString();
            LastWalkable = data.GetInt();
            if (def == null)
                return;
            if (def.Type == g_emThingType.Npc)
            {
                Pos = new Vector3(data.GetFloat(),data.GetFloat(),0);
            }
            // Init runs in load mode so the restored Hp, ling and rate are kept; it recreates
            // TagData, so Rate is set again afterwards.
            Init(def, true);
            Rate = data.Rate;
            // Kept until AfterLoad hands it to OnAfterLoad.
            tempdata = data;
            if (luaclass != null)
            {
                luaclass.LoadData(data.lua);
            }
            OnLoadSaveData(data);
        }


        /// <summary>
        /// Holds the save record between LoadSaveData and AfterLoad; null at other times.
        /// </summary>
        private SL_Thing tempdata;
    }
}
