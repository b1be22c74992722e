/*
 * Central fight manager: a singleton set in Init that loads a named damage-pack table from XML,
 * optionally overlays localised text on it, and owns the skill template, missile and fabao
 * sub-managers, forwarding save, load, after-load, step and destroy calls to them in a fixed
 * order. It also keeps a per-camp registry of fight bodies, maintained through AddFightBody,
 * ChangeCamp and RemoveFightBody and queried by camp or by radius. MeleeDamage and
 * SkillDamageApply resolve a hit on a target from random hit and dodge rolls, weapon and skill
 * values, npc properties and the packs in the damage table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using XiaWorld;

namespace XiaWorld.Fight
{
    public class FightMgr : IManagerModule
    {
        static public FightMgr Instance { get; private set; }

        /// <summary>
        /// Fight bodies grouped by camp cast to int; a camp gets a list only when its first body is
        /// added, so lookups for unused camps find nothing.
        /// </summary>
        Dictionary<int, List<FightBody>> m_mapFightBodyList = new Dictionary<int, List<FightBody>>();

        private KTabObject FightDamage;
        public FightSkilTemplate SkillTemplate = new FightSkilTemplate();
        public MissileMgr MissileMgr = new MissileMgr();
        public FabaoMgr FabaoMgr = new FabaoMgr();

        /// <summary>
        /// Damage definitions keyed by Name; a later entry with the same name replaces an earlier
        /// one.
        /// </summary>
        private Dictionary<string, FightDamagesDef> Damages = new Dictionary<string, FightDamagesDef>();

        /// <summary>
        /// The damage table is loaded before the sub-managers initialise, and Instance is assigned
        /// before any of them runs.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            InitFightDef();
            SkillTemplate.Init();
            MissileMgr.Init();
            FabaoMgr.Init();
        }

        /// <summary>
        /// Builds a reader that ignores any DTD and resolves no external resources while
        /// deserialising.
        /// </summary>
        private static XmlReader CreateSafeReader(TextReader reader)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            return XmlReader.Create(reader, settings);
        }

        /// <summary>
        /// Rebuilds Damages from scratch. A read or parse failure is only logged, keeping whatever
        /// entries were stored before it, and the localisation pass below still runs.
        /// </summary>
        private void InitFightDef()
        {
            Damages.Clear();
            try
            {
                String path = "Settings/Fight/FightDef.xml";
                String xml = GFileUtil.ReadTXT(path);

                XmlSerializer deserializer = new XmlSerializer(typeof(FightDamagesDefs));
                StringReader reader = new StringReader(xml);
                FightDamagesDefs defs = (FightDamagesDefs)deserializer.Deserialize(CreateSafeReader(reader));
                foreach (var item in defs.FightDamages)
                {
                    Damages[item.Name] = item;
                }
            }
            catch (Exception ex)
            {
                KLog.Err(ex.ToString());
            }

            // For languages other than cn, text entries overwrite fields of damage definitions
            // with matching names; names absent from Damages are skipped, and an empty or missing
            // file leaves the texts unchanged.
            if (TFMgr.Instance.Language != "cn")
            {
                var path = string.Format("Language/{0}/Settings/Fight/FightDef.xml", TFMgr.Instance.Language);
                String xmlt = GFileUtil.ReadTXT(path);
                if (!string.IsNullOrEmpty(xmlt))
                {
                    XmlSerializer deserializert = new XmlSerializer(typeof(XmlTexts));
                    StringReader readert = new StringReader(xmlt);
                    XmlTexts xmlTexts = (XmlTexts)deserializert.Deserialize(CreateSafeReader(readert));
                    if (xmlTexts != null)
                        foreach (var item in xmlTexts.texts)
                        {
                            FightDamagesDef ndd = null;
                            if (Damages.TryGetValue(item.Name, out ndd))
                            {
                                GameUlt.FillText(ndd, item);
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Load and AfterLoad visit the sub-managers in the same order as Save.
        /// </summary>
        public override void Save(SaveLoad.SL_GAME data)
        {
            SkillTemplate.Save(data);
            MissileMgr.Save(data);
            FabaoMgr.Save(data);
        }

        public override System.Collections.IEnumerator Load(SaveLoad.SL_GAME data)
        {
            yield return SkillTemplate.Load(data);
            yield return MissileMgr.Load(data);
            yield return FabaoMgr.Load(data);
        }
        public override void AfterLoad(SaveLoad.SL_GAME data)
        {
            SkillTemplate.AfterLoad(data);
            MissileMgr.AfterLoad(data);
            FabaoMgr.AfterLoad(data);
        }

        /// <summary>
        /// Returns null, not an empty list, for a camp with no registered bodies; otherwise it
        /// returns the registry's own list.
        /// </summary>
        public List<FightBody> GetFightBodys(g_emFightCamp camp)
        {
            List<FightBody> list = null;
            m_mapFightBodyList.TryGetValue((int)camp, out list);
            return list;
        }

        public override void Step(float dt)
        {
            MissileMgr.Step(dt);
            FabaoMgr.Step(dt);
        }

        public override void Destroy()
        {
            SkillTemplate.Destroy();
            MissileMgr.Destroy();
            FabaoMgr.Destroy();
            Instance = null;
        }

        public FightSkillDef GetSkillDef(String name)
        {
            return SkillTemplate.GetDef(name);
        }

        /// <summary>
        /// These getters index Damages directly, so a name missing from FightDef.xml throws
        /// KeyNotFoundException.
        /// </summary>
        public List<NpcDamagePackUnit> GetFightDamages_Fabao()
        {
            return Damages["FaBao"].Packs;
        }
        public List<NpcDamagePackUnit> GetFightDamages_Skill()
        {
            return Damages["Skill"].Packs;
        }
        /// <summary>
        /// Returns null for any element other than the five listed.
        /// </summary>
        public List<NpcDamagePackUnit> GetFightDamages_Element(g_emElementKind kind)
        {
            switch (kind)
            {
                case g_emElementKind.Jin: return Damages["Jin"].Packs;
                case g_emElementKind.Mu: return Damages["Mu"].Packs;
                case g_emElementKind.Shui: return Damages["Shui"].Packs;
                case g_emElementKind.Huo: return Damages["Huo"].Packs;
                case g_emElementKind.Tu: return Damages["Tu"].Packs;
            }
            return null;
        }
        /// <summary>
        /// Adds to the list for the body's current Camp, so Camp must already be set; a body added
        /// twice appears twice.
        /// </summary>
        public void AddFightBody(FightBody body)
        {
            List<FightBody> list = null;
            if (!m_mapFightBodyList.TryGetValue((int)body.Camp, out list))
            {
                list = new List<FightBody>();
                m_mapFightBodyList[(int)(body.Camp)] = list;
            }
            list.Add(body);
        }

        /// <summary>
        /// Removes the body from oldcamp's list unless oldcamp is None, then re-adds it under its
        /// current Camp.
        /// </summary>
        public void ChangeCamp(FightBody body,g_emFightCamp oldcamp)
        {

            if (oldcamp != g_emFightCamp.None)
            {
                m_mapFightBodyList[(int)(oldcamp)].Remove(body);
            }
            AddFightBody(body);
        }

        /// <summary>
        /// Does nothing when the body's camp has no list yet.
        /// </summary>
        public void RemoveFightBody(FightBody body)
        {
            List<FightBody> list = null;
            if (!m_mapFightBodyList.TryGetValue((int)body.Camp, out list))
            {
                return;
            }
            m_mapFightBodyList[(int)(body.Camp)].Remove(body);
        }

        /// <summary>
        /// The property is an additive fraction: CD 10 with NpcFight_SpellCoolDownAddP of -0.2
        /// gives 8 seconds. Without an npc the raw CD is used; GetSkillCastTime scales SingTime the
        /// same way.
        /// </summary>
        public float GetSkillCD(FightSkillDef def, Npc npc)
        {
            return def.CD * (npc != null ? 1f + npc.GetProperty("NpcFight_SpellCoolDownAddP") : 1f);
        }
        public float GetSkillCD(string name, Npc npc)
        {
            var def = GetSkillDef(name);
            return GetSkillCD(def, npc);
        }
        public float GetSkillCastTime(string name, Npc npc)
        {
            var def = GetSkillDef(name);
            var v = def.SingTime;
            v *= npc != null ? 1f + npc.GetProperty("NpcFight_SpellCastTimeAddP") : 1f;
            return v;
        }

        /// <summary>
        /// Resolves one melee hit of npc on Target. The hit effect plays before the validity check,
        /// so it shows even on an invalid target. Misses and dodges both call ReduceDamage with 0.
        /// </summary>
        public void MeleeDamage(FightBody Target, Npc npc, FightSkillDef skilldef)
        {
            if (skilldef == null || Target == null || Target.BindThing == null || npc == null)
                return;
            if (skilldef.HitEffect > 0)
            {
                var efo = EffectPool.Instance.GetEffect(skilldef.HitEffect, Target.BindThing.ViewHitPos, 5f);
            }
            if (Target == null || !Target.FB_IsVaild(npc))
                return;
            var weapon = (ItemThing)null;
            if (npc != null)
                weapon = npc.Equip.GetWeapon();
            float BaseHitChance = npc != null ? npc.GetProperty("NpcFight_BaseHitChance") : 1f;
            // Hit chance is floored at 0.3: a property of 0.1 still hits 30% of the time.
            BaseHitChance = Mathf.Max(0.3f, BaseHitChance);
            if (World.RandomRate(BaseHitChance))
            {
                float BaseDodgeChance = 0;
                //目标是怪，直接死,天道士的分身
                if (Target.BindThing.ThingType == g_emThingType.Npc)
                {
                    var nT = Target.BindThing as Npc;
                    // A living Npc that is neither Wisdom-race nor in Demon health state dies
                    // outright with no dodge roll; other Npcs roll their dodge chance, and non-Npc
                    // targets never dodge.
                    if (nT != null && nT.Race.RaceType != g_emNpcRaceType.Wisdom && nT.HealthState != g_emNpcHealthState.Demon && !nT.IsDeath)
                    {
                        nT.PropertyMgr.BodyData.Kill();
                        return;
                    }
                    BaseDodgeChance = nT.GetProperty("NpcFight_BaseDodgeChance");
                }
                if (!World.RandomRate(BaseDodgeChance))
                {
                    if (weapon != null)
                    {
                        // Weapon damage is base Damage × (1 + Rate×0.1×quality) × a random 0.8 to
                        // 1.2; Damage 10, Rate 2, quality 1.5 gives 13 before the roll, so 10.4 to
                        // 15.6.
                        var AtkV = weapon.def.Item.Equip.Damage * (1f + weapon.Rate * 0.1f * weapon.GetQualityEquipValue()) * World.RandomRange(0.8f, 1.2f);
                        Target.BindThing.ReduceDamage(AtkV, npc);
                        GameObject efo = EffectPool.Instance.GetEffect(10001, Target.BindThing.ViewHitPos, 2);
                    }
                    if (Target.BindThing != null && Target.BindThing.ThingType == g_emThingType.Npc)
                    {
                        // The skill damage bonus is a random 0 to 0.2 plus the weapon's
                        // Rate×0.1×quality, and a non-normal weapon passes its name. When this
                        // returns true, the weapon's AtkDamage packs are also rolled on the
                        // target.
                        if (Target.BindThing.ReduceDamage(skilldef, npc, World.RandomRange(0f, 0.2f) + (weapon != null ? weapon.Rate * 0.1f * weapon.GetQualityEquipValue() : 0f), weapon == null || weapon.IsNormalWeapon ? null : weapon.GetName()))
                        {
                            if (weapon != null)
                                GameDefine.RandomDamage(Target.BindThing as Npc, weapon.def.Item.Equip.AtkDamage, World.RandomRange(0f, 0.2f) + weapon.Rate * 0.1f * weapon.GetQualityEquipValue(), (npc.GetName() + (weapon.IsNormalWeapon ? null : (TFMgr.Get("的") + weapon.GetName()))), true);
                        }
                    }
                    // Unarmed hits use the None sound set.
                    String sound = FightDefine.GetHitSound(weapon != null ? weapon.def.Item.Equip.WeaponKind : g_emWeaponKind.None);
                    if (!string.IsNullOrEmpty(sound) && npc.view != null)
                        npc.view.PlayAudio(sound);
                }
                else
                    Target.BindThing.ReduceDamage(0, npc);
            }
            else
                Target.BindThing.ReduceDamage(0, npc);
        }

        /// <summary>
        /// Applies a skill's effect to Target by Kind. Unlike MeleeDamage there are no null checks
        /// and no hit or dodge roll, the effect plays at ViewPos, and the Damage branch kills
        /// non-Wisdom living Npcs regardless of Demon state.
        /// </summary>
        public void SkillDamageApply(FightBody Target, Npc npc, FightSkillDef skilldef)
        {
            if (skilldef.HitEffect > 0)
            {
                var efo = EffectPool.Instance.GetEffect(skilldef.HitEffect, Target.BindThing.ViewPos, 5f);
            }
            if (skilldef.Kind == g_emFightSkillKind.Damage)
            {
                //目标是怪，直接死,天道士的分身
                if (Target.BindThing.ThingType == g_emThingType.Npc)
                {
                    var nT = Target.BindThing as Npc;
                    if (nT != null && nT.Race.RaceType != g_emNpcRaceType.Wisdom && !nT.IsDeath)
                    {
                        nT.PropertyMgr.BodyData.Kill();
                        return;
                    }
                }

                // When skill damage lands on an Npc, one roll is made from the Skill packs and one
                // from the element's packs, both credited to the caster and the skill name.
                if (Target.BindThing.ReduceDamage(skilldef, npc) && Target.Npc != null)
                {
                    GameDefine.RandomDamage(Target.BindThing as Npc, GetFightDamages_Skill(), 1, string.Format(TFMgr.Get("{0}释放的{1}"), npc.GetName(), skilldef.DisplayName));
                    GameDefine.RandomDamage(Target.BindThing as Npc, GetFightDamages_Element(skilldef.Element), 1, string.Format(TFMgr.Get("{0}释放的{1}"), npc.GetName(), skilldef.DisplayName));
                }

                // Fire skills ignite the target's cell 20% of the time unless the target is a
                // flying Npc.
                if (skilldef.Element == g_emElementKind.Huo && !(Target.Npc != null && Target.Npc.IsFlying) && World.RandomRate(0.2f) && npc != null)
                {
                    npc.map.Spread.AddFireAtKey(Target.BindThing.Key, 1, true);
                }
            }
            else if (skilldef.Kind == g_emFightSkillKind.Health)
            {
                // Healing restores Value multiplied directly by the caster's spell-power property.
                Target.BindThing.AddLing(skilldef.Value*npc.GetProperty("NpcFight_SpellPowerAddP"));
            }
            else if (skilldef.Kind == g_emFightSkillKind.Fabao)
            {
                // Each buff kind adds a timed fight modifier with strength Value lasting Value2
                // seconds; BindThing is cast to Npc, so Target must be an Npc.
                var mod = (Target.BindThing as Npc).AddModifier("Sys_FabaoPowerAdd", skilldef.Value);
                mod.Duration = skilldef.Value2;
                mod.FightModifier = true;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Skill)
            {
                var mod = (Target.BindThing as Npc).AddModifier("Sys_SkillPowerAdd", skilldef.Value);
                mod.Duration = skilldef.Value2;
                mod.FightModifier = true;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Sheild)
            {
                var mod = (Target.BindThing as Npc).AddModifier("Sys_SheildPowerAdd", skilldef.Value);
                mod.Duration = skilldef.Value2;
                mod.FightModifier = true;
            }
        }
        /// <summary>
        /// Collects valid bodies of one camp whose view position lies within r of pos, using 3D
        /// distance with the edge included. Always returns a new list, empty for an unused camp.
        /// </summary>
        public List<FightBody> GetFightBodyByRadius(g_emFightCamp camp, Vector3 pos, float r)
        {
            List<FightBody> list = new List<FightBody>();
            List<FightBody> fightlist = GetFightBodys(camp);
            if (fightlist != null)
            {
                foreach (var fb in fightlist)
                {
                    if (!fb.FB_IsVaild())
                        continue;
                    if (Vector3.Distance(pos, fb.BindThing.ViewPos) > r)
                        continue;
                    list.Add(fb);
                }
            }
            return list;
        }
    }
}
