/*
 * Lets an Npc treat the owner when the owner is not a corpse, not fighting, not under FLAG_MAGIC
 * and reachable, and a damage with a matching drug can be found. The chosen damage's ID goes to
 * WorkParam0 and the drug to WorkParam1.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CommandTreatHim : Command
    {
        public CommandTreatHim() : base()
        {
        }

        protected override bool CouldBeFind(Npc npc)
        {
            bool find = base.CouldBeFind(npc);
            if (!find)
            {
                return false;
            }

            var owner = OwnerThing as Npc;
            if (owner.IsCorpse || owner.CorpseTime > 0 || owner.FightBody.IsFighting) { return false; }
            if(owner.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC)) { return false; }
            if (owner.FightBody.IsFighting) { return false; }
            if (npc.map.CheckPath(npc, owner.Key, g_emPathEndMode.Touch) == 0) { return false; }
            find = false;
            ItemThing itemThing = null;
            NpcBodyData.NpcDamage Damage = null;
            // Scans damaged parts in order. A damage qualifies when it has a nonzero
            // TreatConstant, no running TreatDuration, label Any, and a part with integrity above
            // zero.
            foreach (var part in owner.PropertyMgr.BodyData.DamageParts)
            {
                bool go = false;
                foreach (var damage in part.Damages)
                {
                    if(damage.def.TreatConstant == 0 || damage.TreatDuration > 0 || damage.def.Lable != g_emItemLable.Any) { continue; }
                    if(damage.Part.Integrity <= 0) { continue; }
                    // A drug fits when it has Drug data whose Parts list is null, contains Any, or
                    // contains this part's kind; the bag is searched before the map.
                    itemThing = npc.Bag.FindItemByTag("Drug", true, 0, 9999, delegate (ItemThing arg)
                    {
                        if (arg.def.Item.Drug == null) { return false; }
                        if (arg.def.Item.Drug.Parts == null) { return true; }
                        if (arg.def.Item.Drug.Parts.Contains(g_emBodyPartKind.Any)) { return true; }
                        if (arg.def.Item.Drug.Parts.Contains(part.def.Kind)) { return true; }
                        return false;
                    });
                    if (itemThing == null)
                    {
                        itemThing = npc.map.Things.FindItem(npc, 9999, null, 0, true, "Drug", 0, 9999, delegate (ItemThing arg)
                        {
                            if (arg.def.Item.Drug == null) { return false; }
                            if (arg.def.Item.Drug.Parts == null) { return true; }
                            if (arg.def.Item.Drug.Parts.Contains(g_emBodyPartKind.Any)) { return true; }
                            if (arg.def.Item.Drug.Parts.Contains(part.def.Kind)) { return true; }
                            return false;
                        });
                    }
                    if (itemThing == null) {
                        go = true;
                        continue; }
                    Damage = damage;
                    find = true;
                }
                // The scan stops after the first part that yields a damage with a drug. Inside
                // that part every damage is still tried, so Damage ends up as the last one that
                // found a drug.
                if (find) { break; }
                if (go) { continue;}
            }
            if(Damage != null) { WorkParam0 = Damage.ID; }
            // Written whether or not a match was found, so it holds the result of the last search
            // made.
            WorkParam1 = itemThing;
            if (!find) { return false; }

            return true;
        }


    }
}
