/*
 * Turns fengshui on in the world when this building is placed and off when it is picked up. Npcs
 * jumping in or out change nothing.
 */
namespace XiaWorld
{
	public class BuildingHelperFengshui : BuildingHelperBase
	{
		public BuildingHelperFengshui()
		{
		}

		public override void OnPutDown()
		{
			World.Instance.OpenFengshui();
		}

		public override void OnPickUp()
		{
			World.Instance.CloseFengshui();
		}

		public override void OnNpcJumpIn(Npc npc)
		{
		}

		public override void OnNpcJumpOut(Npc npc)
		{
		}
	}
}
