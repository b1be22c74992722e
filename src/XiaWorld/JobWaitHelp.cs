/*
 * Keeps a wandering NPC waiting to be helped, waiting to be taken in, or watching, according to
 * its type code. It goes to a "TheGate" building or to a random walkable cell in the life area and
 * idles there for up to 600 seconds; type 11 also adds up to five short observation stops.
 * Entering the job writes type into the NPC's HelperType flag, which JobWalkerHelp reads back.
 * Leaving resets that flag, and a type 10 NPC is then made a player disciple.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.Modifier;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobWaitHelp : JobBase
    {
        [JsonProperty]
        private int type=0;
        /// <summary>
        /// True while the free-walk step runs. It is saved so the key-change handler can be
        /// re-attached after a load.
        /// </summary>
        [JsonProperty]
        private bool free=false;
        [JsonProperty]
        private string desc;
        [JsonProperty]
        private int eventid;
        public JobWaitHelp()
        { }
        protected override void OnInit(params object[] objs)
        {
            free = false;
            type = (int)objs[0];
            desc = (string)objs[1];
            eventid = (int)objs[2];
        }
        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            BuildingThing p = null;
            // Type 2 always looks for the gate, other types below 10 do so 30% of the time, and
            // types 10 and 11 never do.
            if (type == 2 || (type <10&&World.RandomRate(0.3f))) p = Worker.map.Things.FindBuilding(Worker, 9999, "TheGate");
            if (p!=null)
            {
                int pos = p.CheckWorkSpace(false);
                list.Add(new ToilLockWorkSpace(p, pos,false));
                var go = ToilGoto.GotoThing(p, g_emPathEndMode.Touch, pos);
                list.Add(go);
                go.SetFogFind(false);
                list.Add(new ToilJump2Building(p, pos,false));

                // The wait lasts 600 seconds. Types 2 and 3 show the taking-in text and others the
                // help text, and the "ketou" animation is used only for type 2 once the school
                // exists.
                if (type < 10) list.Add(new ToilIdle(600f, false, (type == 2 || type == 3) ? TFMgr.Get("等待收留"): TFMgr.Get("等待帮助"), type == 2 && SchoolMgr.Instance.Created ? "ketou": "Idle").SetFlag("Idle"));

            }
            else
            {
                // Picks a random walkable cell in the life area and shifts it to a walkable cell
                // within 10. If no path reaches it, the NPC idles for 1 second instead.
                int dropPos = Worker.map.GetRandomWalkAbleKeyinLifeArea();
                dropPos = Worker.world.map.GetWalkableAround(dropPos, 10);
                if (Worker.map.CheckPath(Worker, dropPos, g_emPathEndMode.OnPos) != g_emPath.None)
                {
                    var go = ToilGoto.GotoGrid(dropPos, g_emPathEndMode.OnPos);
                    go.SetFlag("FreeWalk");
                    list.Add(go);
                    go.SetFogFind(false);
                    if (type < 10)
                    {
                        list.Add(new ToilIdle(600f, false, (type == 2 || type == 3) ? TFMgr.Get("等待收留") : TFMgr.Get("等待帮助"), type == 2&&SchoolMgr.Instance.Created ? "ketou" : "Idle").SetFlag("Idle"));
                    }
                }
                else
                {
                    list.Add(new ToilIdle(1.0f));
                }
            }
            if (type == 11)
            {
                // Each of the five tries adds a walk and a 10 second observe idle only when a path
                // exists, so there may be fewer than five stops.
                for(int i = 0; i < 5; i++)
                {
                    int dropPos = Worker.map.GetRandomWalkAbleKeyinLifeArea();
                    dropPos = Worker.world.map.GetWalkableAround(dropPos, 10);
                    if (Worker.map.CheckPath(Worker, dropPos, g_emPathEndMode.OnPos)!=g_emPath.None)
                    {
                        var go = ToilGoto.GotoGrid(dropPos, g_emPathEndMode.OnPos);
                        go.SetFlag("Watcher");
                        list.Add(go);
                        go.SetFogFind(false);
                        list.Add(new ToilIdle(10f, false, TFMgr.Get("观察")));
                    }
                }

            }

            return list;
        }
        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            // Re-attaches the key-change handler when the save was taken during the free walk.
            if (free)
            {
                Worker.EventOnChangeKey += OnWorkerChangeKey;
            }
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            if (type == 11) Worker.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_FLYGAWALY);
            else Worker.SetSpecialFlag(g_emNpcSpecailFlag.HelperType, type);
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {

            Worker.SetSpecialFlag(g_emNpcSpecailFlag.HelperType, 0);
            // A type 10 NPC leaving this job gets SysVistorModifier for 300 to 3000 seconds (0.5
            // to 5 times 600). It becomes a disciple in the player camp and dresses itself.
            if (type == 10)
            {
                if (eventid> 0)
                {
                    var evet = GameEventMgr.Instance.PopEvent(eventid, Worker);
                    evet?.SetTarget(Worker.Key);
                }
                ModifierBase m = Worker.AddModifier("SysVistorModifier");
                if (m != null)
                {
                    m.Duration = World.RandomRange(0.5f, 5) * 600f;
                }
                Worker.ChangeRank(g_emNpcRank.Disciple, true, false, true);
                Worker.SetCamp(Fight.g_emFightCamp.Player);
                Worker.AutoWear = true;
            }
            if(type == 11)
            {
                Worker.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_FLYGAWALY);
            }
            if (MessageMgr.UseOldMessage)
                MsgMgr.Instance.RemoveMsg(43, Worker);
            else
                MessageMgr.Instance.RemoveMessage((int)g_emGameMessage.CoupleWalker, new() { Worker });
        }

        /// <summary>
        /// During the free walk, each move to a new cell that is in the life area and not dark ends
        /// the current step early.
        /// </summary>
        private void OnWorkerChangeKey(int k)
        {
            if(Worker.IsInAreaLife && !Worker.InDark)
            {
                GetCurToil().FinishToil(true);
            }
        }
        protected override void OnToilBegin(ToilBase toil)
        {
            // Starting the free walk sets free and subscribes to key changes; finishing it
            // reverses both.
            if(toil.Flag == "FreeWalk")
            {
                free = true;
                Worker.EventOnChangeKey += OnWorkerChangeKey;
            }
            else
            if (toil.Flag == "Idle")
            {
                // When the wait begins, the linked event, if any, is popped and aimed at the NPC's
                // cell, and the waiting message is posted.
                if (eventid> 0)
                {
                    var evet = GameEventMgr.Instance.PopEvent(eventid, Worker);
                    evet?.SetTarget(Worker.Key);
                }
                if(type == 1||type==10) UILogicMgr.Instance.ShowMiniHelp(38);
                if (MessageMgr.UseOldMessage)
                    MsgMgr.Instance.AddMsg(43, null, null, Worker.Key, true, true);
                else
                    MessageMgr.Instance.AddMessage((int)g_emGameMessage.CoupleWalker, new() { Worker}, null, -1, 0, 0);
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (toil.Flag == "FreeWalk")
            {
                free = false;
                Worker.EventOnChangeKey -= OnWorkerChangeKey;
                if (type == 11 && eventid > 0)
                {
                    var evet = GameEventMgr.Instance.PopEvent(eventid, Worker);
                    evet?.SetTarget(Worker.Key);
                }
            }
            // The waiting message is removed after every finished step, not only after the wait.
            if (MessageMgr.UseOldMessage)
                MsgMgr.Instance.RemoveMsg(43, Worker);
            else
                MessageMgr.Instance.RemoveMessage((int)g_emGameMessage.CoupleWalker, new() { Worker });
        }
        public override string GetDesc()
        {
            if (string.IsNullOrEmpty(desc))
            {
                return base.GetDesc();
            }
            // Shows the saved description in brackets, followed by the current step's text.
            return string.Format("({0}){1}..", desc, m_lisToils[curTolisIndex].GetDesc());

        }
    }
}
