/*
 * Defines the contract for event behaviours and the concrete behaviours that the event manager
 * creates by class name. Check decides whether an event may be picked or fired, and Enter applies
 * it and returns success, so the caller can re-roll another event of the same kind when it fails.
 * Each behaviour reads its settings from the event row's fParam1, fParam2, sParam1 and sParam2,
 * and some also read save data attached when the event was queued. Instances are cached and shared
 * per class name, and the classes shown hold no fields.
 */
using UnityEngine;
using System.Collections.Generic;

namespace XiaWorld.EventDriver
{
    public abstract class EventBase
    {
        protected EventBase()
        {
        }

        /// <summary>
        /// The default accepts every event; RandomEvent skips events whose Check fails, and
        /// TriggerEvent fires an event only when Check and Enter both succeed.
        /// </summary>
        public virtual bool Check(GameEventMgr.EventData data)
        {
            return true;
        }

        /// <summary>
        /// Returns whether the event took effect; save is null unless save data was attached when
        /// the event was queued.
        /// </summary>
        public abstract bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save);
    }



    #region ====子类====


    public class EventItemDrop : EventBase
    {
        public EventItemDrop()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            ItemThing item = null;

            // With no sParam2, sParam1 names a g_emItemLable and fParam1 and fParam2 are passed as
            // truncated ints; otherwise sParam2 is a '|'-separated list such as "A|B|C", and one
            // entry is chosen by a random index.
            if (string.IsNullOrEmpty(data.sParam2))
            {
                item = ItemRandomMachine.RandomItem((g_emItemLable)System.Enum.Parse(typeof(g_emItemLable),data.sParam1), (int)(data.fParam1), (int)(data.fParam2), World.RandomRange(0f, 1f), g_emSeason.None, null);
            }
            else
            {
                string[] sss = data.sParam2.Split('|');
                string rp = sss[World.RandomRange(0, sss.Length)];
                item = ItemRandomMachine.RandomItem(rp, null, 0, 12);
            }

            // A null item makes the event fail, so the manager may re-roll another event of the
            // same kind.
            if (item == null)
            {
                return false;
            }

            World.Instance.map.DropItem(item, World.RandomRange(1,GridMgr.Inst.GridCount), false, true, false, true);

            if(MessageMgr.UseOldMessage)
            {
                MsgMgr.Instance.AddMsg((int)g_emMsgType.GetItem, item, null, 0, true, false);
            }
            else
            {
                List<Thing> _temp = new List<Thing>();
                _temp.Add(item);
                MessageMgr.Instance.AddMessage(MessageDef.GetSpawnHint, _temp);
            }

            return true;
        }
    }

    public class EventJoin : EventBase
    {
        public EventJoin()
        {
        }

        public override bool Check(GameEventMgr.EventData data)
        {
            return true;
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            int face = World.RandomRange(1, 20);

            // fParam1 gives the joiner count and is raised to at least 1, so a row with 0 still
            // adds one joiner.
            World.Instance.map.AddJoiner("Human", Mathf.Max(1, (int)data.fParam1), face, data.ID);
            return true;


        }
    }

    public class EventLingUpWave : EventBase
    {
        public EventLingUpWave()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {

            // Makes a random subset of plants glow: the walk starts at a random position in the
            // plant list and takes vs.Count steps, wrapping to the start, so each plant is visited
            // about once wherever the walk begins.
            List<Thing> vs = ThingMgr.Instance.GetThingList(g_emThingType.Plant) ;
            var itor = vs.GetEnumerator();

            for (int i = World.RandomRange(1, vs.Count + 1), j = 0; j < i; j++)
            {
                itor.MoveNext();
            }
            // High and low plants have separate quotas, and the walk stops early once both reach
            // zero.
            int tgCount = World.RandomRange(5, 16);
            int tgCount2 = World.RandomRange(10, 31);
            for (int j = 0; j < vs.Count; j++)
            {
                PlantThing p = itor.Current as PlantThing;
                // Only visible, placed plants below growth state 5 that do not glow yet and have a
                // glow texture qualify; each one glows with a 10% chance while its kind's quota
                // lasts.
                if (p != null && p.AtG && !p.IsHide && (int)p.PlantState < 5 && !p.GlowPlant && !string.IsNullOrEmpty(p.def.Plant.GlowTexPath))
                {
                    if (p.def.Plant.Kind == g_emPlantKind.HighPlant)
                    {
                        if (tgCount > 0)
                        {
                            if (World.RandomRate(0.1f))
                            {
                                tgCount--;
                                p.GlowPlant = true;
                                if (p.View != null)
                                    p.View.ShowGlow();
                            }

                        }
                    }
                    else if (p.def.Plant.Kind == g_emPlantKind.LowPlant)
                    {
                        if (tgCount2 > 0)
                        {
                            if (World.RandomRate(0.1f))
                            {
                                tgCount2--;
                                p.GlowPlant = true;
                                if (p.View != null)
                                    p.View.ShowGlow();
                            }
                        }
                    }

                    if (tgCount <= 0 && tgCount2 <= 0)
                    {
                        break;
                    }
                }

                // At the end of the list a fresh enumerator is taken and advanced once, so that
                // Current is the first plant again.
                if (!itor.MoveNext())
                {
                    itor = vs.GetEnumerator();
                    itor.MoveNext();
                }
            }


            return true;
        }
    }

    public class EventMonster : EventBase
    {
        public EventMonster()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            string name = data.sParam1;
            float lv = data.fParam1;


            // sParam1 names the creature and fParam1 gives its level; the event fails when
            // AddGodAnimal reports false.
            return World.Instance.map.AddGodAnimal(name, lv);
        }
    }

    public class EventMsg : EventBase
    {
        public EventMsg()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            Wnd_Message.Show(string.Format("{0}\n{1}", data.Name, data.Desc),1,null,false, TFMgr.Get("信鸽信息"));
            return true;
        }
    }

    public class EventNpc : EventBase
    {
        public EventNpc()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {

            // An empty sParam1 leaves nothing to apply, so the event fails.
            if (string.IsNullOrEmpty(data.sParam1))
            {
                return false;
            }
            List<Npc> vs = null;
            // An fParam2 of 1 targets every active NPC; any other value targets only the player's
            // active NPCs.
            if (data.fParam2 == 1)
            {
                vs = World.Instance.map.Things.GetActiveNpcs();
            }
            else
            {
                vs = World.Instance.map.Things.GetPlayerActiveNpcs();
            }
            foreach (var i in vs)
            {
                // fParam1 selects the effect: 0 adds the mood named by sParam1, 1 adds the
                // modifier named by sParam1, and any other value leaves NPCs untouched while still
                // succeeding.
                if (data.fParam1 == 0)
                {
                    i.AddMood(data.sParam1, data.Name);
                }
                else if (data.fParam1 == 1)
                {
                    i.AddModifier(data.sParam1, 1.0f, false, 1);
                }
            }
            return true;
        }
    }

    public class EventSecret : EventBase
    {
        public EventSecret()
        {
        }

        public override bool Check(GameEventMgr.EventData data)
        {
            // The event is eligible only when sParam1 is non-empty, because Enter splits it.
            return !string.IsNullOrEmpty(data.sParam1);
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            string[] saa = data.sParam1.Split('|');
            // sParam1 is a '|'-separated list of ids and one is chosen at random; a chosen 0 makes
            // the event fail, and a non-numeric entry makes int.Parse throw.
            int mainid = int.Parse(saa[World.RandomRange(0, saa.Length)]);
            if (mainid == 0)
            {
                return false;
            }
            MapStoryMgr.Instance.AddSecret(mainid);
            return true;
        }
    }

    public class EventTest : EventBase
    {
        public EventTest()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            KLog.Dbg("EventTest Enter:" + data.fParam1 + "," + data.sParam1);
            return true;
        }
    }

    public class EventVisitor : EventBase
    {
        public EventVisitor()
        {
        }

        public override bool Check(GameEventMgr.EventData data)
        {
            return true;
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            int type = (int)data.fParam1;
            // fParam1 gives the visitor type, and type 11 raises the lower bound of the random
            // value passed along from 3 to 5; when save data is present, its param1 is forwarded.
            World.Instance.map.AddWalker("Human", 1, null, type, data.ID, data.sParam2, World.RandomRange(type == 11 ? 5 : 3, 10) , save !=null ? save.param1 : 0);
            return true;
        }
    }

    public class EventWalker : EventBase
    {
        public EventWalker()
        {
        }

        public override bool Check(GameEventMgr.EventData data)
        {
            return true;
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            // The value kind defaults to 1, and a positive fParam2 replaces it after truncation,
            // so 2.7 becomes 2.
            float valuekind = 1;
            if (data.fParam2 > 0)
            {
                valuekind = (int)data.fParam2;
            }
            World.Instance.map.AddWalker("Human", Mathf.Max(1, (int)data.fParam1), data.sParam1, (int)valuekind, data.ID, data.sParam2);
            return true;
        }
    }

    public class EventWeather : EventBase
    {
        public EventWeather()
        {
        }

        public override bool Check(GameEventMgr.EventData data)
        {
            // Both eligibility and effect are delegated to the weather system, using the weather
            // name in sParam1.
            return World.Instance.Weather.CheckWeatherHappen(data.sParam1);
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {

            return World.Instance.Weather.BeginWeather(data.sParam1);
        }

    }

    public class EventWeight : EventBase
    {
        public EventWeight()
        {
        }

        public override bool Enter(GameEventMgr.EventData data, GameEventMgr.EventSaveData save)
        {
            var vdds = new List<int>();

            // sParam1 lists event ids separated by '|'; for example "12|15" adds fParam1 to the
            // weights of events 12 and 15 until fParam2 more of TolSecond has passed. Any
            // non-numeric entry throws.
            foreach (var j in data.sParam1.Split('|'))
            {
                vdds.Add(int.Parse(j));
            }
            GameEventMgr.Instance.SetWeightModifier(vdds, data.fParam1, data.fParam2);
            return true;
        }
    }

    #endregion
}
