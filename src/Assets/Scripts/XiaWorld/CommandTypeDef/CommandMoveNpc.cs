/*
 * Stores a target grid from the first Init argument and reports it as GridKey. An npc can take the
 * command only with a nonzero path to the owner and the base checks passing.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveNpc : Command
	{
		[JsonProperty] public int Target;

		public override int GridKey => Target;

		protected override bool CouldBeFind(Npc npc)
		{
			var num = npc.world.map.CheckPath(npc, OwnerThing.Key);
			if (num == 0) return false;
			var flag = base.CouldBeFind(npc);
			if (!flag) return false;
			return true;
		}

		protected override void OnInit(params object[] objs)
		{
			Target = (int)objs[0];
		}
	}
}
