/*
 * Lets an npc take a mine command only when CheckPath to the owner's grid is nonzero and the base
 * checks pass.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandMine : Command
	{
		protected override bool CouldBeFind(Npc npc)
		{
			var num = npc.world.map.CheckPath(npc, OwnerThing.Key);
			if (num == 0) return false;
			var flag = base.CouldBeFind(npc);
			if (!flag) return false;
			return true;
		}
	}
}
