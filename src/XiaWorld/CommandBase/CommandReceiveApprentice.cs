/*
 * Defines a command tied to the Npc passed in objs[0], of which only the ID is kept. It becomes
 * removable when that Npc is missing, dead or invalid. On finish it clears WaitReceive from the
 * Npc and, if the command did not succeed, calls CancelApprentice on it.
 */
using Newtonsoft.Json;
using XiaWorld;
namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandReceiveApprentice : Command
    {
        [JsonProperty] public int NpcID;
        public CommandReceiveApprentice() : base()
        {
        }

        #region Init
        protected override void OnInit(params object[] objs)
        {
            NpcID = (objs[0] as Npc).ID;
        }
        #endregion

        #region Calc
        protected override bool CheckRemoveAble()
        {
            Npc npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            if (npc == null) { return true; }
            if (npc.IsDeath) { return true; }
            if (!npc.IsValid) { return true; }
            return false;
        }

        /// <summary>
        /// Here owner is the Npc stored in NpcID, not OwnerThing. Its current job must be
        /// interruptible, and the candidate must reach it by touch.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            Npc owner = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            if (owner == null) { return false; }
            if (owner.IsDeath) { return false; }
            if (!owner.IsValid) { return false; }
            if (!owner.JobEngine.CanInterruptJob()) { return false; }
            return npc.map.CheckPath(npc, owner.Key, g_emPathEndMode.Touch) > 0;
        }

        protected override void OnFinished(bool did)
        {
            Npc npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
            if (npc != null)
            {
                npc.SubSpecialFlag(g_emNpcSpecailFlag.WaitReceive);
                if (!did)
                {
                    npc.PropertyMgr.Practice.CancelApprentice();
                }
            }
        }
        #endregion
    }
}
