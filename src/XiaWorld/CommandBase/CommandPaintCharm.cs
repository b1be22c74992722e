/*
 * Defines a command on one ItemThing from objs[0], with the ID of a charm item in objs[1]. The
 * item is locked by this command on init and unlocked on finish. If the command finishes without
 * success, the charm item is removed. Only the IDs are saved, and OnAfterLoad resolves the item
 * again, which also decides whether the command can be removed.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandPaintCharm : Command
    {
        [JsonProperty] public int ItemId;
        [JsonProperty] public int CharmItemId;
        ItemThing item;
        public CommandPaintCharm() : base()
        {
        }

        public override int GridKey => item != null ? item.Key : base.GridKey;

        protected override void OnInit(params object[] objs)
        {
            base.OnInit(objs);
            item = objs[0] as ItemThing;
            CharmItemId = (int)objs[1];
            ItemId = item.ID;
            item.Lock.Lock(this);
        }

        public override void OnAfterLoad()
        {
            item = ThingMgr.Instance.FindThingByID(ItemId) as ItemThing;
        }

        protected override void OnFinished(bool did)
        {
            if(item != null)
            {
                item.Lock.UnLockAllByOwner(this);
            }
            //如果失败则删除道符
            if (!did)
            {
                var charm = ThingMgr.Instance.FindThingByID(CharmItemId) as ItemThing;
                ThingMgr.Instance.RemoveThing(charm);
            }
        }

        protected override bool CheckRemoveAble()
        {
            if(item == null) { return true; }
            return false;
        }

        /// <summary>
        /// The owner is checked before the base check, so a dead owner or a corpse fails at once.
        /// After that the item must exist and be reachable by touch.
        /// </summary>
        protected override bool CouldBeFind(Npc npc)
        {
            Npc owner = OwnerThing as Npc;
            if (owner.IsCorpse || owner.IsDeath) { return false; }
            bool find = base.CouldBeFind(npc);
            if (!find) { return false; }
            if (item == null) { return false; }
            if (npc.map.CheckPath(npc, item.Key, g_emPathEndMode.Touch) <= 0) { return false; }
            return true;
        }
    }
}
