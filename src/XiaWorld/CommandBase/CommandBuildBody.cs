/*
 * Defines a command aimed at one Npc known by NpcID. OnInit stores that Npc and its ID,
 * OnAfterLoad resolves it again from the saved ID, and both checks look it up afresh by ID.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandBuildBody : Command
    {
        [JsonProperty] public int NpcID;
        [JsonProperty] public string PartName;
        public Npc npc;

        public CommandBuildBody() : base()
        {
        }

        /// <summary>
        /// The command becomes removable once the Npc no longer exists or is invalid.
        /// </summary>
        protected override bool CheckRemoveAble()
        {
            Thing _npc = ThingMgr.Instance.FindThingByID(NpcID);
            if (_npc == null || !_npc.IsValid) { return true; }
            return false;
        }

        public override void OnAfterLoad()
        {
            npc = ThingMgr.Instance.FindThingByID(NpcID) as Npc;
        }
        protected override void OnInit(params object[] objs)
        {
            npc = (Npc)objs[0];
            NpcID = npc.ID;
        }
        /// <summary>
        /// Uses a fresh lookup rather than the cached field, then requires a touch path from the
        /// candidate to that Npc.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            Thing _npc = ThingMgr.Instance.FindThingByID(NpcID);
            if (_npc == null) { return false; }
            if (!_npc.IsValid) { return false; }
            return npc.map.CheckPath(npc, _npc.Key, g_emPathEndMode.Touch) > 0;
        }
    }
}
