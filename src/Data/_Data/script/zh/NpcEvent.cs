/*
 * Reacts to events for the player's NPCs: placement, first meetings, death, expulsion, defection
 * and each day change. The constructor subscribes six handlers to the shared EventMgr, and Destroy
 * removes the same six pairs, so an instance keeps receiving events until Destroy is called. The
 * death, expulsion and defection handlers share one pattern. For every other live player NPC, the
 * strongest relation toward the subject picks a mood key, and the mood text is the subject's name
 * with the relation's display name prefixed when one exists. Placement fans out into first-meet
 * events, which build relation data and starting favour between each new pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld;
using Object = System.Object;

namespace XiaWorld
{
    public class NpcEvent
    {
        /// <summary>
        /// Looked up once in the constructor and reused by Destroy, so unregistering goes to the
        /// same manager the handlers were registered with.
        /// </summary>
        private EventMgr eventMgr;

        public NpcEvent()
        {
            eventMgr = MainManager.GetManager<EventMgr>();
            eventMgr.RegisterEvent(g_emEvent.NpcPutDown, OnNpcPutDown);
            eventMgr.RegisterEvent(g_emEvent.FristMeet, OnNpcFristMeet);
            eventMgr.RegisterEvent(g_emEvent.NpcDeath, OnNpcDeath);
            eventMgr.RegisterEvent(g_emEvent.NpcBeKick, OnNpcBeKick);
            eventMgr.RegisterEvent(g_emEvent.NpcDefection, OnNpcDefection);
            eventMgr.RegisterEvent(g_emEvent.DayChange, OnDayChange);
        }

        /// <summary>
        /// Each RemoveEvent call passes the same event id and handler as its RegisterEvent
        /// counterpart; a handler added to the constructor needs a matching line here or it stays
        /// subscribed.
        /// </summary>
        public void Destroy()
        {
            eventMgr.RemoveEvent(g_emEvent.NpcPutDown, OnNpcPutDown);
            eventMgr.RemoveEvent(g_emEvent.FristMeet, OnNpcFristMeet);
            eventMgr.RemoveEvent(g_emEvent.NpcDeath, OnNpcDeath);
            eventMgr.RemoveEvent(g_emEvent.NpcBeKick, OnNpcBeKick);
            eventMgr.RemoveEvent(g_emEvent.NpcDefection, OnNpcDefection);
            eventMgr.RemoveEvent(g_emEvent.DayChange, OnDayChange);
        }

        /// <summary>
        /// Runs over the player's active NPCs and skips dead, invalid and Disciple-rank ones. An
        /// NPC holding FLAG_BASEPRACTICE spends one unit of that flag through SubSpecialFlag
        /// instead of losing 1000 ZhuJi.
        /// </summary>
        private void OnDayChange(Thing t, object[] objs)
        {
            var list = World.Instance.map.Things.GetPlayerActiveNpcs();
            foreach (var n in list)
            {
                if (n.IsDeath || !n.IsValid || n.Rank == g_emNpcRank.Disciple)
                    continue;
                if (!n.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_BASEPRACTICE))
                {
                    n.PropertyMgr.Practice.AddZhuJi(-1000);
                }
                else
                    n.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_BASEPRACTICE, 1);
            }
        }

        /// <summary>
        /// Works in three stages: world and sect bookkeeping, a reward for the killer, then moods
        /// and enmity for the other active player NPCs. The first two stages run for every rank;
        /// only the third is skipped for Common-rank NPCs.
        /// </summary>
        private void OnNpcDeath(Thing t, Object[] objs)
        {
            if (!t.IsPlayerThing)
                return;

            var d = t as Npc;

            // Only a Wisdom-race death that is neither puppet nor zombie sets the world's KongMing
            // flag.
            if (d.Race.RaceType == g_emNpcRaceType.Wisdom && !d.IsPuppet && !d.IsZombie)
                d.world.KongMing = true;

            // LastHit holds the killer's thing ID, and zero or less means no recorded hit. A
            // visitor killed by a player NPC adds 150 to the sect's BadScore.
            if (d.IsVistor && d.FightBody.LastHit > 0)
            {
                var killer = ThingMgr.Instance.FindThingByID(d.FightBody.LastHit) as Npc;
                if (killer != null && killer.IsPlayerThing)
                {
                    SchoolMgr.Instance.BadScore += 150;
                }
            }

            if (d.FightBody.LastHit > 0)
            {
                //击杀之后的reword
                Npc killer = ThingMgr.Instance.FindThingByID(d.FightBody.LastHit) as Npc;
                if (killer != null && killer.IsPlayerThing && !killer.IsPuppet && !killer.IsZombie)
                {
                    // The tree-experience reward is read from a table indexed by the victim's
                    // GongStateLevel. Puppet and zombie killers earn nothing.
                    killer.PropertyMgr.Practice.AddTreeExp(GameDefine.TREEEXP_KILL[(int)d.PropertyMgr.Practice.GongStateLevel]);
                }
            }

            //初始人物不理会
            if (d.Rank == g_emNpcRank.Common)
                return;

            var list = t.map.Things.GetPlayerActiveNpcs();
            foreach (var n in list)
            {
                if (n.IsDeath || !n.IsValid || n == d)
                    continue;

                string rid;
                string dd = String.Empty;
                bool killappend = true;
                // GetMaxRelationLevel returns the strongest level n holds toward d and puts its
                // relation id in rid. Family, Friend, Fancy/Lover and Practice1 leave killappend
                // true, so the observer also turns against the killer. Practice2, Enemy and every
                // other level only get a mood.
                switch (n.PropertyMgr.RelationData.GetMaxRelationLevel(d, out rid))
                {
                    case g_emRelationLevel.Family1:
                    case g_emRelationLevel.Family2:
                        dd = "Death6";

                        break;
                    case g_emRelationLevel.Friend:
                        dd = "Death3";
                        break;
                    case g_emRelationLevel.Fancy:
                    case g_emRelationLevel.Lover:
                        dd = "Death4";
                        break;
                    case g_emRelationLevel.Practice1:
                        dd = "Death8";
                        break;
                    case g_emRelationLevel.Practice2:
                        killappend = false;
                        dd = "Death2";
                        break;
                    case g_emRelationLevel.Enemy:
                        killappend = false;
                        dd = "Death7";

                        break;
                    default:
                        killappend = false;
                        dd = "Death1";
                        break;
                }

                // With a relation id, the pair's relation name is prepended to the dead NPC's
                // name; without one, the bare name is used for both the mood and the enmity text.
                var name = d.GetName();
                if (!string.IsNullOrEmpty(rid))
                {
                    var ddd = NpcMgr.Instance.GetRelationDef(rid);
                    name = ddd.GetRelationName(n, d) + name;
                }

                n.AddMood(dd, name);

                // The killer is looked up again for each observer. Only a Wisdom-race killer gains
                // a PersonalEnemy relation and favour from n, with the prefixed name as the
                // favour's text.
                if (killappend && d.FightBody.LastHit > 0)
                {
                    //击杀之后的reword
                    Npc killer = ThingMgr.Instance.FindThingByID(d.FightBody.LastHit) as Npc;
                    if (killer != null && killer.Race.RaceType == g_emNpcRaceType.Wisdom)
                    {
                        n.PropertyMgr.RelationData.AddRelationShip(killer, "PersonalEnemy");
                        n.PropertyMgr.RelationData.AddFavour(killer, "PersonalEnemy", name);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the death handler's observer pass with Kick mood keys, but without rewards or
        /// enmity; Common-rank NPCs are ignored.
        /// </summary>
        private void OnNpcBeKick(Thing t, Object[] objs)
        {
            if (!t.IsPlayerThing)
                return;

            var d = t as Npc;

            //初始人物不理会
            if (d.Rank == g_emNpcRank.Common)
                return;

            var list = t.map.Things.GetPlayerActiveNpcs();
            foreach (var n in list)
            {
                if (n.IsDeath || !n.IsValid || n == d)
                    continue;

                string rid;
                string dd = String.Empty;
                switch (n.PropertyMgr.RelationData.GetMaxRelationLevel(d, out rid))
                {
                    case g_emRelationLevel.Family1:
                    case g_emRelationLevel.Family2:
                        dd = "Kick5";
                        break;
                    case g_emRelationLevel.Friend:
                        dd = "Kick3";
                        break;
                    case g_emRelationLevel.Fancy:
                    case g_emRelationLevel.Lover:
                        dd = "Kick4";
                        break;
                    case g_emRelationLevel.Practice1:
                        dd = "Kick6";
                        break;

                    case g_emRelationLevel.Practice2:
                        dd = "Kick2";
                        break;
                    case g_emRelationLevel.Enemy:
                        dd = "Kick7";
                        break;
                    default:
                        dd = "Kick1";
                        break;
                }

                var name = d.GetName();
                if (!string.IsNullOrEmpty(rid))
                {
                    var ddd = NpcMgr.Instance.GetRelationDef(rid);
                    name = ddd.GetRelationName(n, d) + name;
                }

                n.AddMood(dd, name);
            }
        }

        /// <summary>
        /// Gives each other active player NPC a mood and a dissatisfaction increase. Family and
        /// Fancy/Lover add 15, Friend adds 10 and Enemy adds nothing. Every other level, Practice1
        /// and Practice2 included, falls to the default of 1 with Defection1.
        /// </summary>
        private void OnNpcDefection(Thing t, Object[] objs)
        {
            if (!t.IsPlayerThing)
                return;

            var d = t as Npc;

            //初始人物不理会
            if (d.Rank == g_emNpcRank.Common)
                return;

            var list = t.map.Things.GetPlayerActiveNpcs();
            foreach (var n in list)
            {
                if (n.IsDeath || !n.IsValid || n == d)
                    continue;

                string rid;
                string dd = String.Empty;
                var l = n.PropertyMgr.RelationData.GetMaxRelationLevel(d, out rid);
                switch (l)
                {
                    case g_emRelationLevel.Family1:
                    case g_emRelationLevel.Family2:
                        n.AddDissatisfaction(15);
                        dd = "Defection2";
                        break;
                    case g_emRelationLevel.Friend:
                        n.AddDissatisfaction(10);
                        dd = "Defection3";
                        break;
                    case g_emRelationLevel.Fancy:
                    case g_emRelationLevel.Lover:
                        n.AddDissatisfaction(15);
                        dd = "Defection4";
                        break;

                    case g_emRelationLevel.Enemy:
                        dd = "Defection5";
                        break;
                    default:
                        n.AddDissatisfaction(1);
                        dd = "Defection1";
                        break;
                }

                var name = d.GetName();
                if (!string.IsNullOrEmpty(rid))
                {
                    var ddd = NpcMgr.Instance.GetRelationDef(rid);
                    name = ddd.GetRelationName(n, d) + name;
                }

                n.AddMood(dd, name);
            }
        }

        /// <summary>
        /// For each other active player NPC that d has no relation data for, FristMeet fires twice,
        /// once with each NPC as the subject, so each side runs its own favour evaluation toward
        /// the other. The global modifier is applied to d after this pass.
        /// </summary>
        private void OnNpcPutDown(Thing t, object[] objs)
        {
            if (!t.IsPlayerThing)
                return;

            var d = t as Npc;

            //npc互相相识
            foreach (var n in t.map.Things.GetPlayerActiveNpcs())
            {
                if (n == d)
                    continue;

                var dm = d.PropertyMgr.RelationData.GetRelationData(n);
                if (dm == null)
                {
                    eventMgr.EventTrigger(g_emEvent.FristMeet, d, new object[] { n });
                    eventMgr.EventTrigger(g_emEvent.FristMeet, n, new object[] { d });
                }
            }

            World.Instance.map.ApplyGlobleModifier(d);
        }

        /// <summary>
        /// Handles one direction of a first meeting: t is the NPC forming opinions and objs[0] is
        /// the NPC being met. Relation data is initialised both ways, but every favour below goes
        /// only from d toward me; the mirrored event from OnNpcPutDown supplies the other
        /// direction.
        /// </summary>
        private void OnNpcFristMeet(Thing t, Object[] objs)
        {
            if (!t.IsPlayerThing)
                return;
            var me = objs[0] as Npc;
            var d = t as Npc;
            if (d == me)
                return;

            d.PropertyMgr.RelationData.InitRelationData(me);
            me.PropertyMgr.RelationData.InitRelationData(d);

            foreach (var kv in NpcMgr.Instance.m_mapFavourDefs)
            {
                var ff = NpcMgr.Instance.GetFavourDef(kv.Key);
                // Trigger-type favour definitions run their Lua condition with the met NPC exposed
                // as him. The result is cast directly to bool, so the script has to return a
                // boolean.
                if (ff.Type == NpcFavourDef.emFacourType.Trigger)
                {
                    //猜测触发特征
                    var v = LuaMgr.Instance.NpcDoLuaWithResult(d, ff.Trigger, new Dictionary<string, object>() {{"him", me.LuaHelper}});
                    if ((bool)v)
                        d.PropertyMgr.RelationData.AddFavour(me, ff.Name);
                }
            }

            // A MasterID above zero means a master is set; d gains the school-master favour toward
            // that NPC when it is found.
            if (SchoolMgr.Instance.MasterID > 0)
            {
                var m = ThingMgr.Instance.FindThingByID(SchoolMgr.Instance.MasterID) as Npc;
                if (m != null)
                {
                    d.AddFavour(m, "Favour_School_ZhangMen");
                }
            }

            //好恶-1_文案: 
            // $d$遇上性格与$s$相反的人，就会产生抵触。
            // 派生的文案
            // $d$对与自己性格相同的$s$十分有亲切感。
            // $d$的缺点是：遇见自己性格的相反的人，就会产生抵触。
            foreach (var f in d.PropertyMgr.FeatureList)
            {
                // Opposition and Close hold feature ids, and either may be null. Each id is
                // resolved to its definition and looked up in me's feature list; a match adds a
                // favour whose text is that feature's display name.
                if (f.Opposition != null)
                {
                    for (int i = 0; i < f.Opposition.Count; i++)
                    {
                        var ff = NpcMgr.Instance.FeatureMgr.GetDef(f.Opposition[i]);
                        if (me.PropertyMgr.FeatureList.Contains(ff))
                            d.PropertyMgr.RelationData.AddFavour(me, "FeatureOpposition", ff.DisplayName);
                    }
                }

                if (f.Close != null)
                {
                    for (int i = 0; i < f.Close.Count; i++)
                    {
                        var ff = NpcMgr.Instance.FeatureMgr.GetDef(f.Close[i]);
                        if (me.PropertyMgr.FeatureList.Contains(ff))
                            d.PropertyMgr.RelationData.AddFavour(me, "FeatureClose", ff.DisplayName);
                    }
                }
            }


            // Each pair of equal non-null backstory entries across the two NPCs adds one
            // SameBackstory favour, named after the shared entry.
            foreach (var f in d.PropertyMgr.BackStory)
            {
                if (f == null)
                    continue;
                foreach (var ff in me.PropertyMgr.BackStory)
                {
                    if (ff == null)
                        continue;
                    if (ff == f)
                    {
                        d.PropertyMgr.RelationData.AddFavour(me, "SameBackstory", f.Name);
                    }
                }
            }
        }
    }
}
