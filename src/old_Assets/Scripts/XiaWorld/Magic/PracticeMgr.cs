/*
 * Loads the practice definitions (gong, magic, spell and dan formula) from mod XML into name-keyed
 * dictionaries. It resolves each definition's parent inheritance lazily, on first lookup. From
 * those tables it builds random spell items, picks random gongs and spells, and applies the mood
 * and favour reactions that casting or watching magic causes. It also caches one MagicBase per
 * magic class name. Init must run before any lookup, since it fills the tables and sets Instance,
 * and Destroy clears Instance and the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld.Magic;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class PracticeMgr : IManagerModule
    {
        /// <summary>
        /// Assigned at the start of Init and set back to null in Destroy, so it is null before Init
        /// and after Destroy.
        /// </summary>
        public static PracticeMgr Instance { get; private set; }

        // 功
        Dictionary<string, GongDef> m_mapGongDefs = new Dictionary<string, GongDef>();

        // 术
        Dictionary<string, MagicDef> m_mapMagicDefs = new Dictionary<string, MagicDef>();
        // 法
        public Dictionary<string, SpellDef> m_mapSpellDefs = new Dictionary<string, SpellDef>();

        //丹
        public Dictionary<string, DanFormulaDef> DanFormulaDefs { get; private set; }


        /// <summary>
        /// Keyed by the definition's ClassName, not the magic name, so magics sharing a ClassName
        /// share one instance, initialized with whichever magic name was requested first; Destroy
        /// tears these down.
        /// </summary>
        Dictionary<string, MagicBase> MagicClasses = new Dictionary<string, MagicBase>();
        /// <summary>
        /// Position matters: RandomSpellItem maps paper tiers and the level argument onto indices
        /// 0, 1 and 2 of this list.
        /// </summary>
        List<string> ItemSpellNames = new List<string>(new[] { "Item_Spell", "Item_SpellLv2", "Item_SpellLv3" });

        public NpcSkillTree SkillTree { get; private set; }
        /// <summary>
        /// Order of loading is magic, gong, dan, spell; the skill tree is created only after all
        /// four tables are filled.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            InitMagicDefs();
            InitGongDefs();
            InitDan();
            InitSpellDefs();

            SkillTree = new NpcSkillTree();
        }
        void InitSpellDefs()
        {
            KLog.Log(KLogLevel.None, "Load SpellDefs");
            // Cleared first so a repeated Init does not keep entries from an earlier load.
            m_mapSpellDefs.Clear();
            // The callback runs for each loaded definition set; an entry whose Name was already
            // loaded replaces the earlier one, so the last source loaded wins.
            ModsMgr.Instance.LoadXmlDefs<SpellDefs>("Settings/Practice/Spell", delegate (SpellDefs defs, int flag)
            {
                foreach (var item in defs.Spells)
                {
                    if (!m_mapSpellDefs.ContainsKey(item.Name))
                    {
                        m_mapSpellDefs.Add(item.Name, item);
                    }
                    else
                    {
                        m_mapSpellDefs[item.Name] = item;
                    }
                }
            });
            // Language text is applied once, after every source has been merged into the map.
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Practice/Spell", m_mapSpellDefs);
            KLog.Log(KLogLevel.None, "Load SpellDefs Count:" + m_mapSpellDefs.Count);
        }
        void InitMagicDefs()
        {
            KLog.Log(KLogLevel.None, "Load MagicDefs");
            // Cleared first so a repeated Init does not keep stale magics.
            m_mapMagicDefs.Clear();
            ModsMgr.Instance.LoadXmlDefs<MagicDefs>("Settings/Practice/Magic", delegate (MagicDefs magics, int flag)
            {
                foreach (var item in magics.Magics)
                {
                    if (!m_mapMagicDefs.ContainsKey(item.Name))
                    {
                        m_mapMagicDefs.Add(item.Name, item);
                    }
                    else
                    {
                        m_mapMagicDefs[item.Name] = item;
                    }
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Practice/Magic", m_mapMagicDefs);
            KLog.Log(KLogLevel.None, "Load MagicDefs Count:" + m_mapMagicDefs.Count);
        }
        void InitGongDefs()
        {
            KLog.Log(KLogLevel.None, "Load GongDefs");
            m_mapGongDefs.Clear();
            // Same merge rule as spells: a later definition with an existing Name replaces the
            // earlier one.
            ModsMgr.Instance.LoadXmlDefs<GongDefs>("Settings/Practice/Gong", delegate (GongDefs gongs, int flag)
            {
                foreach (var item in gongs.Gongs)
                {
                    if (!m_mapGongDefs.ContainsKey(item.Name))
                    {
                        m_mapGongDefs.Add(item.Name, item);
                    }
                    else
                    {
                        m_mapGongDefs[item.Name] = item;
                    }

                    // Each stage's Necks are sorted ascending by Location at load time, so readers
                    // can walk them in location order; stages without Necks are skipped.
                    foreach (var s in item.Stages)
                    {
                        if (s.Necks == null)
                            continue;
                        s.Necks.Sort(delegate (GongStageNeck n1, GongStageNeck n2) { return n1.Location.CompareTo(n2.Location); });
                    }
                }
            });
            ModsMgr.Instance.DoXmlDefsLanguage("Settings/Practice/Gong", m_mapGongDefs);
            KLog.Log(KLogLevel.None, "Load GongDefs Count:" + m_mapGongDefs.Count);
        }
        /// <summary>
        /// Moves the enumerator forward index times to start at a random entry, then scans up to
        /// Count entries cyclically. It returns the first gong with Hide below 2 that is not
        /// already in the school's GongList, or null if none qualify. Example: with 5 gongs and
        /// index 3, it checks entries 3, 4, 5, 1, 2.
        /// </summary>
        public string RandomUnLockGong()
        {
            var enume = m_mapGongDefs.GetEnumerator();
            int index = World.RandomRange(1, m_mapGongDefs.Count + 1);
            for (int i = 0; i < index; i++)
            {
                enume.MoveNext();
            }

            for (int i = 0; i < m_mapGongDefs.Count; i++)
            {
                var ele = enume.Current;
                if (ele.Value.Hide < 2 && !SchoolMgr.Instance.GongList.Contains(ele.Key))
                {
                    return ele.Key;
                }

                // When the end is reached the scan wraps by restarting the enumerator and stepping
                // onto the first entry.
                if (!enume.MoveNext())
                {
                    enume = m_mapGongDefs.GetEnumerator();
                    enume.MoveNext();
                }
            }
            return null;
        }

        /// <summary>
        /// Adds every loaded magic, with no filtering by any hide flag.
        /// </summary>
        public void UnLockAllMagic(Npc npc)
        {
            foreach (var item in m_mapMagicDefs)
            {
                npc.PropertyMgr.Practice.AddMagic(item.Key);
            }
        }
        void InitDan()
        {
            // A new dictionary is built here instead of clearing the old one, and unlike the other
            // tables no language pass follows.
            DanFormulaDefs = new Dictionary<string, DanFormulaDef>();
            KLog.Log(KLogLevel.None, "Load DanFormulaDefs");
            ModsMgr.Instance.LoadXmlDefs<DanFormulaDefs>("Settings/Practice/DanFormula", delegate (DanFormulaDefs dans, int flag)
            {
                foreach (var item in dans.DanFormulas)
                {
                    if (!DanFormulaDefs.ContainsKey(item.Name))
                    {
                        DanFormulaDefs.Add(item.Name, item);
                    }
                    else
                    {
                        DanFormulaDefs[item.Name] = item;
                    }
                }
            });
            KLog.Log(KLogLevel.None, "Load DanFormulaDefs Count:" + DanFormulaDefs.Count);
        }

        /// <summary>
        /// Returns a copy of the keys, so callers may change the list without touching the table.
        /// </summary>
        public List<string> GetAllGongName()
        {
            List<string> items = new List<string>();
            items.AddRange(m_mapGongDefs.Keys);
            return items;
        }
        /// <summary>
        /// Returns null and logs an error for an unknown name. On first access it merges the
        /// definition with its parent, resolved recursively through this method, or with
        /// GongDef._Base when no Parent is set, then marks it _Init so later calls skip the merge.
        /// </summary>
        public GongDef GetGongDef(string name)
        {
            GongDef gd = null;
            if (!m_mapGongDefs.TryGetValue(name, out gd))
            {
                KLog.Err("cant find gong " + name);
                return null;
            }

            if (!gd._Init)
            {
                var pdef = GongDef._Base;

                if (!string.IsNullOrEmpty(gd.Parent))
                {
                    pdef = GetGongDef(gd.Parent);
                }

                gd = GameUlt.InheritClass(gd, pdef);

                gd._Init = true;
            }
            return gd;
        }


        /// <summary>
        /// Uses the same random-start cyclic scan as RandomUnLockGong, returning the first spell
        /// with a non-empty Template, or null if none has one.
        /// </summary>
        public string RandomSpellName()
        {
            var enume = m_mapSpellDefs.GetEnumerator();
            int index = World.RandomRange(1, m_mapSpellDefs.Count + 1);
            for (int i = 0; i < index; i++)
            {
                enume.MoveNext();
            }

            for (int i = 0; i < m_mapSpellDefs.Count; i++)
            {
                var ele = enume.Current;
                if (!string.IsNullOrEmpty(ele.Value.Template))
                {
                    return ele.Key;
                }
                if (!enume.MoveNext())
                {
                    enume = m_mapSpellDefs.GetEnumerator();
                    enume.MoveNext();
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a spell item. otname picks the item template: empty picks one of the three at
        /// random, the Lv2 and Lv3 papers map to indices 1 and 2, and anything else maps to 0. A
        /// level of 0 or more overrides that choice by index. A positive rate overrides the item's
        /// Rate. A named spell copies its effects; with no name the item gets random properties.
        /// </summary>
        public ItemThing RandomSpellItem(string otname, string name, float p, float fixp = -1f, int level = -1, bool notemp = false,int rate = 0)
        {
            string otname2 = string.Empty;
            if (string.IsNullOrEmpty(otname))
            {
                otname2 = ItemSpellNames[World.RandomRange(0, ItemSpellNames.Count)];
            }
            else if (otname == "Item_SpellPaperLv2")
            {
                otname2 = ItemSpellNames[1];
            }
            else if (otname == "Item_SpellPaperLv3")
            {
                otname2 = ItemSpellNames[2];
            }
            else
            {
                otname2 = ItemSpellNames[0];
            }
            if (level >= 0)
            {
                otname2 = ItemSpellNames[level];
            }


            ItemThing it = ItemRandomMachine.RandomItem(otname2);
            it.Rate = rate > 0? rate : it.Rate;
            // Without a name, quality is fixp when positive, else random between 0.1 and 0.7, and
            // fixp is reset so the multiplier below is recomputed from Rate.
            if (string.IsNullOrEmpty(name))
            {
                it.SetQuality(fixp > 0 ? fixp : World.RandomRange(0.1f, 0.7f));
                fixp = -1;
            }
            else
            {
                it.SetQuality(p);
            }

            // Default effect multiplier from rarity: Rate 2 gives 0.5 + 2 × 0.25 = 1.0.
            if (fixp == -1)
            {
                fixp = 0.5f + (rate>0? rate : it.Rate) * 0.25f ;
            }

            if (!string.IsNullOrEmpty(name))
            {
                // GetSpellDef asserts that the name exists. A forged item (notemp) keeps only 60%
                // of the multiplier and gets a name prefix and description suffix marking it as
                // fake.
                var sd = GetSpellDef(name);
                if (notemp)
                {
                    fixp *= 0.6f;
                }
                // Each effect is scaled by p and fixp; AddV 10 with p 0.8 and fixp 1.0 gives 8.
                foreach (var item in sd.Effects)
                {
                    it.AddEquiptData(item.Name, item.AddV * p * fixp, item.AddP * p * fixp);
                }
                it.SetName((notemp ? TFMgr.Get("伪造的") : string.Empty) + sd.DisplayName);
                it.SetDesc(sd.Desc + (notemp ? TFMgr.Get("\n但似乎是伪造的，效果大打折扣。") : string.Empty));
            }
            else
            {
                // Seeded with the truncated p, so the same p always yields the same property
                // count, which is 1 or 2 because Next's upper bound is exclusive.
                System.Random rd = new System.Random((int)p);

                int count = rd.Next(1, 3);
                for (int i = 0; i < count; i++)
                {
                    string propen = PropertyMgr.Instance.RandomProperty((int)p);
                    float q = it.GetQuality();
                    float k = 1f;
                    // Quality maps piecewise onto strength k: 0–0.5 gives 0–0.2, 0.5–0.7 gives
                    // 0.2–0.4, 0.7–1.0 gives 0.4–1. Quality 0.6 gives k 0.3, and quality above 1
                    // keeps k at 1.
                    if (q <= 0.5f)
                    {
                        k = Mathf.Lerp(0, 0.2f, q / 0.5f);
                    }
                    else if (q <= 0.7f)
                    {
                        k = Mathf.Lerp(0.2f, 0.4f, (q - 0.5f) / 0.2f);
                    }
                    else if (q <= 1.0f)
                    {
                        k = Mathf.Lerp(0.4f, 1f, (q - 0.7f) / 0.3f);
                    }

                    // Each property's percentage is k times a random 0.7–1.3 times fixp; k 0.3
                    // with fixp 1.0 gives about 0.21 to 0.39.
                    it.AddEquiptData(propen, 0, k * World.RandomRange(0.7f, 1.3f) * fixp);
                }
                it.SetDesc(TFMgr.Get("一张随意为之但充满想象力的符咒，不知道会有什么神奇的效果。"));
            }


            return it;
        }


        /// <summary>
        /// Unlike GetGongDef, an unknown name fails the assertion instead of returning null;
        /// inheritance is resolved lazily the same way.
        /// </summary>
        public SpellDef GetSpellDef(string name)
        {
            GException.G_Assert(m_mapSpellDefs.ContainsKey(name), name);
            SpellDef sd = m_mapSpellDefs[name];
            if (!sd._Init)
            {
                SpellDef pdef = SpellDef._Base;

                if (!string.IsNullOrEmpty(sd.Parent))
                {
                    pdef = GetSpellDef(sd.Parent);
                }

                sd = GameUlt.InheritClass(sd, pdef);

                sd._Init = true;
            }
            return sd;
        }

        /// <summary>
        /// The 32-sized thumbnail is built from the Template resource on first request and then
        /// kept on the definition for later calls.
        /// </summary>
        public Texture2D GetSpellSimple(string name)
        {
            SpellDef sd = GetSpellDef(name);
            if(sd.Simple == null)
            {
                sd.Simple= CompareTexture.GetSimple(Resources.Load<Texture2D>(sd.Template),32);
            }
            return sd.Simple;
        }

        /// <summary>
        /// Returns null and logs for an unknown name; otherwise merges the parent, or
        /// MagicDef._Base, once and marks the definition _Init.
        /// </summary>
        public MagicDef GetMagicDef(string name)
        {
            MagicDef md = null;
            if (!m_mapMagicDefs.TryGetValue(name, out md))
            {
                KLog.Err("cant find magic:" + name);
                return null;
            }

            if (!md._Init)
            {
                var pdef = MagicDef._Base;

                if (!string.IsNullOrEmpty(md.Parent))
                {
                    pdef = GetMagicDef(md.Parent);
                }

                md = GameUlt.InheritClass(md, pdef);

                md._Init = true;
            }
            return md;
        }

        /// <summary>
        /// Asserts that the name exists, then resolves inheritance once, exactly as GetSpellDef
        /// does.
        /// </summary>
        public DanFormulaDef GetDanFormulaDef(string name)
        {
            GException.G_Assert(DanFormulaDefs.ContainsKey(name));
            var df = DanFormulaDefs[name];
            if (!df._Init)
            {
                var pdef = DanFormulaDef._Base;

                if (!string.IsNullOrEmpty(df.Parent))
                {
                    pdef = GetDanFormulaDef(df.Parent);
                }

                df = GameUlt.InheritClass(df, pdef);

                df._Init = true;
            }
            return df;
        }

        /// <summary>
        /// Good magic gives the target its TargetMood, or NiceThing1 if that is empty. Bad and
        /// VeryBad give TerribleThing1 plus 4 or 10 dissatisfaction. Favour toward the caster uses
        /// CastFavour if set, otherwise BeMagicBood for Good and BeMagicBad for any other kind.
        /// </summary>
        public void AddMagicMood(MagicDef magic, Npc target, Npc caster)
        {
            // 反为情绪
            if (magic.Kind == g_emMagicKind.Good)
            {
                string mood = "NiceThing1";
                if (!string.IsNullOrEmpty(magic.TargetMood))
                    mood = magic.TargetMood;

                target.AddMood(mood);
            }
            if (magic.Kind == g_emMagicKind.Bad)
            {
                target.AddMood("TerribleThing1");
                target.AddDissatisfaction(4);
            }
            if (magic.Kind == g_emMagicKind.VeryBad)
            {
                target.AddMood("TerribleThing1");
                target.AddDissatisfaction(10);
            }

            if (!string.IsNullOrEmpty(magic.CastFavour))
            {
                target.PropertyMgr.RelationData.AddFavour(caster, magic.CastFavour);
            }
            else
            {
                if (magic.Kind == g_emMagicKind.Good)
                {
                    target.PropertyMgr.RelationData.AddFavour(caster, "BeMagicBood");
                }
                else
                {
                    target.PropertyMgr.RelationData.AddFavour(caster, "BeMagicBad");
                }
            }
        }

        /// <summary>
        /// Applies a bystander's reaction. Nothing happens when the looker is the caster. An object
        /// target gives a flat good or bad mood. A non-Wisdom race target only upsets the looker,
        /// and only when the magic is not Good. Otherwise the looker's closest relation to the
        /// target picks the mood, the dissatisfaction base and whether favour changes.
        /// </summary>
        public void AddMagicLookMood(string magicname, Npc npc, Npc looker, Npc caster)
        {
            if (looker == caster)
                return;

            MagicDef magic = GetMagicDef(magicname);
            // 目标是物体
            if (npc == null)
            {
                if (magic.Kind == g_emMagicKind.Good)
                {
                    looker.AddMood("NiceThing2_1 ");
                }

                else
                {
                    looker.AddMood("TerribleThing6 ");
                }
                return;
            }

            if (npc.Race.RaceType != g_emNpcRaceType.Wisdom)
            {
                if (magic.Kind != g_emMagicKind.Good)
                {
                    looker.AddMood("TerribleThing6");
                }

                return;
            }

            string targetname = null;
            // Returns the strongest relation level and, through targetname, the relation
            // definition used to title the target.
            var gx = looker.PropertyMgr.RelationData.GetMaxRelationLevel(npc, out targetname);


            string mood = string.Empty;
            int des = 0;
            bool addfavour = false;
            switch (gx)
            {
                case g_emRelationLevel.Family1:
                case g_emRelationLevel.Family2:
                    {
                        addfavour = true;
                        if (magic.Kind == g_emMagicKind.Good)
                        {
                            mood = "NiceThing5";
                        }

                        else
                        {
                            mood = "TerribleThing5";
                            des = 4;
                        }
                    }
                    break;
                case g_emRelationLevel.Fancy:
                case g_emRelationLevel.Lover:
                    {
                        addfavour = true;
                        if (magic.Kind == g_emMagicKind.Good)
                        {
                            mood = "NiceThing4";
                        }

                        else
                        {
                            mood = "TerribleThing4";
                            des = 5;
                        }
                    }
                    break;
                case g_emRelationLevel.Friend:
                    {
                        addfavour = true;
                        if (magic.Kind == g_emMagicKind.Good)
                        {
                            mood = "NiceThing3";
                        }

                        else
                        {
                            mood = "TerribleThing3";
                            des = 3;
                        }
                    }
                    break;
                default:
                    {
                        if (magic.Kind == g_emMagicKind.Good)
                        {
                            mood = "NiceThing2" ;
                        }

                        else
                        {
                            mood = "TerribleThing2";
                            des = 1;
                        }
                    }
                    break;
            }

            // When a relation exists, the target's name gets the relation title as a prefix, and
            // that text goes into the mood and favour records.
            string name = npc.GetName();
            if (!string.IsNullOrEmpty(targetname))
            {
                var rela = NpcMgr.Instance.GetRelationDef(targetname);
                name = rela.GetRelationName(looker,npc) + name;
            }

            // Good magic never adds dissatisfaction. Bad adds the base and VeryBad doubles it: a
            // lover or fancy seeing VeryBad gets 10, a stranger seeing Bad gets 1.
            if (magic.Kind == g_emMagicKind.Bad && des > 0)
            {
                looker.AddDissatisfaction(des);
            }
            if (magic.Kind == g_emMagicKind.VeryBad && des > 0)
            {
                looker.AddDissatisfaction(des*2);
            }

            // Favour changes only for family, fancy, lover or friend relations, and only when a
            // caster is known.
            if (addfavour && caster!=null)
            {
                string favourtyep = string.Empty;
                if (magic.Kind == g_emMagicKind.Good)
                {
                    favourtyep = "MagicGood";
                }
                else
                {
                    favourtyep = "MagicBad";
                }
                looker.PropertyMgr.RelationData.AddFavour(caster, favourtyep, name);
            }
            // The chosen mood is always applied here, tagged with the possibly titled target name.
            looker.AddMood(mood,name );

        }



        /// <summary>
        /// Returns the shared cached instance for the magic's ClassName and creates and initializes
        /// it on first use; an unknown magic gives null.
        /// </summary>
        public MagicBase GetMagicClass(string name)
        {
            var mb = GetMagicDef(name);
            if (mb == null)
            {
                return null;
            }

            MagicBase mc = null;
            if (MagicClasses.TryGetValue(mb.ClassName, out mc))
            {
                return mc;
            }

            mc = new MagicBase();
            mc.Init(name);
            MagicClasses.Add(mb.ClassName, mc);
            return mc;

        }

        /// <summary>
        /// Creates a fresh, uncached instance each call; it is not in MagicClasses, so Destroy
        /// never cleans it up and the caller owns it.
        /// </summary>
        public MagicBase NewMagicClass(string name)
        {
            var mb = GetMagicDef(name);
            if (mb == null)
            {
                return null;
            }

            MagicBase mc = null;
            mc = new MagicBase();
            mc.Init(name);

            return mc;

        }

        /// <summary>
        /// Calls Destory on every cached class, empties the cache and clears Instance; the
        /// definition tables themselves are left as they are.
        /// </summary>
        public override void Destroy()
        {
            foreach (var item in MagicClasses)
            {
                item.Value.Destory();
            }
            MagicClasses.Clear();
            Instance = null;
        }
    }

}
