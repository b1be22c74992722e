/*
 * Moves an owner npc to a bed, either by itself or carried by another npc. The owner must not be a
 * corpse or magic-flagged. The owner may take the command itself only when it can act, and a
 * helper only when the owner cannot act.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveToBed : Command
	{
		protected override bool CouldBeFind(Npc npc)
		{
			var flag = base.CouldBeFind(npc);
			if (!flag) return false;
			var me = OwnerThing as Npc;
			if (me.IsCorpse || me.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_MAGIC)) return false;
			if (npc == me && !me.CanDoAction) return false;
			if (npc != me && me.CanDoAction) return false;
			if (me.InBuilding == me.MyBed && me.MyBed != null) return false;
			if (npc.map.CheckPath(npc, me.Key) == 0) return false;
			Thing thing = null;
			// Prefers the owner's own valid bed, calling FixBed if the owner is not already in it.
			// Otherwise it searches for a bed with a free owner slot that can be shared. The
			// chosen bed must have work space and a touch grid, and it goes into WorkParam0.
			if (me.MyBed != null && me.MyBed.IsValid)
			{
				thing = me.MyBed;
				if (thing != null && me.InBuilding != thing) (thing as BuildingThing).FixBed();
			}
			else
			{
				thing = me.map.Things.FindBuilding(me, 1000, "Sleep", 0, true, true, 0, 9999,
					delegate(BuildingThing t) { return !t.HaveFreeOwner() ? false : (GameDefine.CanShareThisBed(t, me)) > 0; },
					null, false);
			}

			if (thing == null) return false;
			if ((thing as BuildingThing).CheckWorkSpace() <= 0
			    || (thing as BuildingThing).GetWalkAbleTouchGrid(npc.Key) <= 0) return false;
			WorkParam0 = thing;
			return true;
		}
	}
}
