/*
 * Behaviour for entertainment. It requires the NPC's own GetFun command with WorkParam0 of at
 * least 2. It sends the NPC to a Fun building if one is found, and otherwise to JobLookAtSky with
 * a view chosen by the hour of day.
 */
namespace XiaWorld
{
	public class BehaviourGetFun : BehaviourBase
	{
		public BehaviourGetFun(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			Command command = CommandMgr.Instance.FindCommandAtThing("GetFun", npc, npc);
			// WorkParam0 is unboxed by cast, so it must hold a boxed int; any other boxed type
			// would throw here.
			if (command == null || command.WorkParam0 == null || (int)command.WorkParam0 < 2)
			{
				return null;
			}
			if (command.WorkParam1 == null)
			{
				// Defaulting WorkParam1 writes into the command object itself, so later checks see
				// 0 rather than null.
				command.WorkParam1 = 0;
			}
			//有可玩的建筑就去玩，否则仰观天象
			BuildingThing building = npc.map.Things.FindBuilding(npc, seachr, "Fun", 0, true, true);
			if (building != null)
			{
				return JobMgr.Instance.CreateJob("JobPlayWithBuilding", command, building);
			}
			return JobMgr.Instance.CreateJob("JobLookAtSky", command, LookType(npc));
		}

		/// <summary>
		/// Being in a room overrides the hour. Otherwise: 5 to 7 gives SunRise, 17 to 19 SunDown,
		/// and 20 to 4 Moon or Star.
		/// </summary>
		private static g_emFunLookSkyType LookType(Npc npc)
		{
			if (npc.AtRoom != null)
			{
				return g_emFunLookSkyType.Room;
			}
			float hour = npc.world.DayHour;
			if (hour >= 5 && hour < 7)
			{
				return g_emFunLookSkyType.SunRise;
			}
			if (hour >= 17 && hour < 19)
			{
				return g_emFunLookSkyType.SunDown;
			}
			if (hour >= 20 || hour < 4)
			{
				return World.RandomRate(0.5f) ? g_emFunLookSkyType.Moon : g_emFunLookSkyType.Star;
			}
			// Covers 4 to 5, 7 to 17 and 19 to 20 with an even Cloud or Sky pick. Example: hour
			// 19.5 gives Cloud or Sky.
			return World.RandomRate(0.5f) ? g_emFunLookSkyType.Cloud : g_emFunLookSkyType.Sky;
		}
	}
}
