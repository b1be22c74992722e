/*
 * An npc that enters this bed without a valid bed of its own claims it, if the bed still has a
 * free owner slot.
 */
namespace XiaWorld
{
	public class BuildingHelperBed : BuildingHelperBase
	{
		public BuildingHelperBed()
		{
		}

		public override void OnNpcJumpIn(Npc npc)
		{
			if (npc.MyBed == null || !npc.MyBed.IsValid)
			{
				if (this.Building.HaveFreeOwner())
				{
					npc.SetBed(this.Building);
				}
			}
		}
    }
}
