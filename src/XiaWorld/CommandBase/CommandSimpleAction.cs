/*
 * Defines a configurable action that other Npcs perform on its owner. NpcDid records each Npc that
 * performs it in DidNpcs unless NotOnce is set, and a recorded Npc cannot take it again. The
 * command becomes removable when the Keep time is reached, when MaxDid Npcs have done it, or when
 * the command with ID bingcmd is gone, invalid, finished or unlocked. CouldBeFind filters on the
 * bound Npc, rank, owner state, the Sacrificial flag and work space, then needs a way to touch the
 * owner.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandSimpleAction : Command
    {
        [JsonProperty] public float Dt = 0;
        [JsonProperty] public string Ani;
        [JsonProperty] public string Dec;
        [JsonProperty] public string Flag;
        /// <summary>
        /// Zero means no cap; a positive value is also passed to the lock's total count in OnInit.
        /// </summary>
        [JsonProperty] public int MaxDid = 0;
        /// <summary>
        /// Compared against World.Instance.TolSecond, so it is a point on that clock rather than a
        /// duration; zero disables it.
        /// </summary>
        [JsonProperty] public float Keep = 0;
        [JsonProperty] public int bingcmd = 0;
        [JsonProperty] public ExParam P1;
        [JsonProperty] public ExParam P2;
        [JsonProperty] public bool WorkSpace = false;
        [JsonProperty] public int BindNpc;
        /// <summary>
        /// Worker means no restriction; any other value requires the candidate to have exactly that
        /// rank.
        /// </summary>
        [JsonProperty] public g_emNpcRank Rank;
        [JsonProperty] public bool NotOnce;
        [JsonProperty] List<int> DidNpcs = new List<int>();

        public CommandSimpleAction():base()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            if (objs.Length > 0)
            {
                MaxDid = (int)objs[0];
                if (MaxDid > 0)
                {
                    m_cLock.ChangeTotalCount(MaxDid, true);
                }
            }
        }

        protected override bool CheckRemoveAble()
        {
            if ((Keep > 0 && World.Instance.TolSecond >= Keep) || (MaxDid > 0 && DidNpcs.Count >= MaxDid))
            {
                return true;
            }
            else if (bingcmd > 0)
            {
                var cmd = CommandMgr.Instance.FindCommandByID(bingcmd);
                if (cmd == null || !cmd.IsValid() || cmd.m_bFinished || !cmd.IsLocked)
                {
                    return true;
                }
            }
            return false;
        }

        protected override bool CouldBeFind(Npc npc)
        {
            bool find = base.CouldBeFind(npc);
            if (!find)
            {
                return false;
            }
            if(BindNpc > 0)
            {
                if(npc.ID != BindNpc) { return false; }
            }
            if(npc == OwnerThing) { return false; }
            if (DidNpcs.Contains(npc.ID)) { return false; }
            if (!OwnerThing.AtG || OwnerThing.Lock.LockCount > 0) { return false; }
            if(Rank != g_emNpcRank.Worker)
            {
                if(npc.Rank != Rank) { return false; }
            }
            if (OwnerThing.ThingType == g_emThingType.Npc)
            {
                var _npc = OwnerThing as Npc;
                if (!_npc.CanDoAction || _npc.IsFlying) { return false; }
                
            }
            if(Flag == "Sacrificial")
            {
                if (npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_SACRIFICIAL)) { return false; }
                if ((OwnerThing as BuildingThing).CheckWorkSpace(true) == -1) { return false; }//检查工作是否被占用。
            }
            if (WorkSpace)
            {
                var building = OwnerThing as BuildingThing;
                GException.G_Assert(building != null);
                if (building.CheckWorkSpace(true) == -1) { return false; }//检查工作是否被占用。
            }
            //建筑是用来坐的不能检查寻路
            if (OwnerThing.ThingType != g_emThingType.Building)
            {
                int key = npc.world.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.Touch);
                if (key <= 0) { return false; }
            }
            else
            {
                // For a building owner, a walkable grid touching the building is looked up from
                // the candidate's key in place of a path check; a result of zero or less fails.
                int key = (OwnerThing as BuildingThing).GetWalkAbleTouchGrid(npc.Key);
                if (key <= 0) { return false; }
            }
            
            return true;
        }

        /// <summary>
        /// With NotOnce the Npc is not recorded, so it may take the command again and does not
        /// count toward MaxDid.
        /// </summary>
        public void NpcDid(Npc npc)
        {
            if (!NotOnce)
            {
                DidNpcs.Add(npc.ID);
            }
        }
    }
}
