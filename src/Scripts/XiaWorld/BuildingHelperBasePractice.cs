/*
 * Counts npcs inside buildings of this kind through static fields shared by every instance. When
 * the count drops back to 0, the shared nextbegin and ani values reset.
 */
namespace XiaWorld
{
	public class BuildingHelperBasePractice : BuildingHelperBase
	{
		public BuildingHelperBasePractice()
		{
		}

		public override void OnNpcJumpIn(Npc npc)
		{
			BuildingHelperBasePractice.npccount++;
		}

		public override void OnNpcJumpOut(Npc npc)
		{
			BuildingHelperBasePractice.npccount--;
			if (BuildingHelperBasePractice.npccount == 0)
			{
				BuildingHelperBasePractice.nextbegin = 0f;
				BuildingHelperBasePractice.ani = null;
			}
		}

		/// <summary>
		/// Shared by all practice buildings and reset only when the shared npc count reaches 0.
		/// </summary>
		public static float nextbegin = 0f;

		public static string ani = null;

		private static int npccount;
	}
}
