using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	// The player's commands on the map and the outer disciples' work that carries them out: a command chosen in the main
	// window switches UILogicMgr into its mode, a click on the map puts it on the thing, a worker's behaviour takes it.
	public class WorkTests
	{
		/// <summary>
		/// Null when no worker's current job carries cmd. Only the first such worker is returned,
		/// so counting workers on one command needs its own query.
		/// </summary>
		private static Npc WorkerOn(Command cmd)
		{
			return Game.Workers().FirstOrDefault(n => n.JobEngine.CurJob != null && n.JobEngine.CurJob.CMD == cmd);
		}

		[Fact]
		public void MineCommandClickedOnARockIsMinedIntoStone()
		{
			Game.NewGame();
			PlantThing rock = Game.Nearest("Plant_StoneMine");
			int stones = Game.ItemCount("Item_Rock");
			Game.ChooseCommand("Mine");
			Game.ClickMap(rock.Key);
			Command cmd = rock.CheckCommandSingle("Mine", false);
			Assert.NotNull(cmd);
			// The rock is gone once it has been mined out. Waiting on the command instead could
			// pass before any stone is dropped.
			Assert.True(Game.RunUntil(() => !rock.IsValid, 600));
			// The count must grow by exactly 10, so stone lying elsewhere has to stay untouched
			// during the run.
			Assert.Equal(stones + 10, Game.ItemCount("Item_Rock"));
			// The command dies with the rock that carried it.
			Assert.False(cmd.IsValid());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void LogCommandClickedOnATreeIsFelledIntoWood()
		{
			Game.NewGame();
			PlantThing tree = Game.Nearest("Plant_Tree");
			int wood = Game.ItemCount("Item_Wood");
			Game.ChooseCommand("Log");
			Game.ClickMap(tree.Key);
			Command cmd = tree.CheckCommandSingle("Log", false);
			Assert.NotNull(cmd);
			// Waits on the command, not the tree, because a felled tree may stay on the map as
			// dead or HarvestedDie. The tree check below accepts all three outcomes.
			Assert.True(Game.RunUntil(() => !cmd.IsValid(), 1200));
			Assert.True(Game.ItemCount("Item_Wood") > wood);
			Assert.True(!tree.IsValid || tree.PlantState == g_emPlantState.HarvestedDie || !tree.IsAlive);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WallChosenInTheBuildMenuIsBuiltFromWood()
		{
			Game.NewGame();
			int key = Game.FreeCellNear(Game.Workers()[0], 3, 0);
			int wood = Game.ItemCount("Item_Wood");
			Game.ChooseBuilding("Building_Wall");
			Assert.Equal(g_emUILogicMode.Build, UILogicMgr.Instance.Mode);
			Game.ClickMap(key);
			// A short frame lets the click turn into a placed plan before the cell is read back.
			Host.Frame(0.1f);
			BuildingThing wall = World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
			Assert.NotNull(wall);
			Assert.Equal("Building_Wall", wall.def.Name);
			// Only planned so far: any state before Working.
			Assert.True(wall.BuildingState < g_emBuildingState.Working);
			Assert.True(Game.RunUntil(() => wall.BuildingState == g_emBuildingState.Working, 1200), wall.BuildingState.ToString());
			// Exactly 5 wood is spent, so nothing else may draw on the wood during the run.
			Assert.Equal(wood - 5, Game.ItemCount("Item_Wood"));
			Assert.Empty(Host.Exceptions);
		}

		// After moving a table, Ctrl+V builds the last chosen building again: a new table, the moved one keeps its move target.
		[Fact]
		public void CtrlVAfterMovingATableBuildsANewTableAndLeavesTheMoveAlone()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc worker = Game.Workers()[0];
			int key = Game.FreeRectNear(worker, 3, 2);
			int[] c = GridMgr.Inst.Key2P(key);
			// Both cells lie two columns past the corner, in its row and the next. The moved table
			// and the fresh one therefore never share a cell.
			int to = GridMgr.Inst.P2Key(c[0] + 2, c[1]), other = GridMgr.Inst.P2Key(c[0] + 2, c[1] + 1);
			// no building in Data/ is packable (BePackage): the table is made one
			ThingMgr.Instance.GetDef(g_emThingType.Building, "Building_Table").Building.BePackage = 1;
			// a table chosen in the build menu, placed and built
			Game.ChooseBuilding("Building_Table");
			Game.ClickMap(key);
			Host.Frame(0.1f);
			// The right click leaves build mode, so the later click on the table selects it
			// instead of planning another.
			Host.Click(1);
			Host.Frame();
			BuildingThing table = map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
			Assert.Equal("Building_Table", table?.def.Name);
			// RunClosingTalks closes the help panels, which would otherwise pause the game and
			// stall the build.
			Assert.True(Game.RunClosingTalks(() => table.BuildingState == g_emBuildingState.Working, 1200), table.BuildingState.ToString());
			// the player selects the table, clicks its move button and places it two cells on
			Game.CloseDialogs();
			// A worker still standing on the cell would take the click instead of the table.
			Assert.True(Game.RunUntil(() => Game.NoOneBy(key), 100));
			Game.ClickMap(key);
			Assert.Same(table, UILogicMode_Select.Instance.CurSelectThing);
			Game.ClickCommand("移动");
			Assert.Equal(g_emUILogicMode.Build, UILogicMgr.Instance.Mode);
			Game.ClickMap(to);
			Host.Frame(0.1f);
			CommandMoveBuilding move = table.CheckCommandSingle("MoveBuilding", false) as CommandMoveBuilding;
			Assert.NotNull(move);
			int target = move.MoveToID;
			// The move places a thing at the target cell, and MoveToID is that thing's ID.
			Assert.Same(map.Things.GetThingAtGrid(to, g_emThingType.Building), ThingMgr.Instance.FindThingByID(target));
			// then Ctrl+V (the last building chosen again) and a click on another free cell
			Host.PressKey(KeyCode.LeftControl);
			Host.PressKey(KeyCode.V);
			Host.Frame();
			Assert.Equal(g_emUILogicMode.Build, UILogicMgr.Instance.Mode);
			Game.ClickMap(other);
			Host.Frame(0.1f);
			BuildingThing fresh = map.Things.GetThingAtGrid(other, g_emThingType.Building) as BuildingThing;
			Assert.Equal("Building_Table", fresh?.def.Name);
			// The Ctrl+V table is an ordinary plan, not a second move target.
			Assert.NotEqual(g_emBuildingState.WaitMoveHere, fresh.BuildingState);
			Assert.Equal(g_emUILogicMode.Build, UILogicMgr.Instance.Mode);
			// The move command still points at the same target after the paste.
			Assert.Equal(target, (table.CheckCommandSingle("MoveBuilding", false) as CommandMoveBuilding)?.MoveToID);
			Assert.Empty(Host.Exceptions);
		}

		// A bed placed on the cell where a worker stands, and a stove whose work cell (below it, where the cook stands) holds a
		// tree, are placed and built as on empty ground; the worker steps off the bed's cell.
		[Fact]
		public void BedOnAWorkersCellAndStoveOverATreeAreBuilt()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc npc = Game.Workers()[0];
			// 30 stones by the worker give the warehouse something the stove can be made of. The
			// wait below holds until it sees them.
			map.DropItems("Item_Rock", null, 30, npc.Key);
			Assert.True(Game.RunUntil(() => WorldMgr.Instance.curWorld.Warehouse.FindMadeItemDefByThingDef(ThingMgr.Instance.GetDef(g_emThingType.Building, "Building_Stove")) != null, 100));
			// Takes the nearest tree whose cell above is free for the worker. First throws if
			// there is none.
			PlantThing tree = ThingMgr.Instance.GetThingList(g_emThingType.Plant).OfType<PlantThing>()
				.Where(p => p.IsValid && p.def.Name == "Plant_Tree" && Game.Free(npc, GridMgr.Inst.GetGrid(p.Key, g_emGridDir.Up, false)))
				.OrderBy(p => GridMgr.Inst.sqrDistance(p.Key, npc.Key)).First();
			int above = GridMgr.Inst.GetGrid(tree.Key, g_emGridDir.Up, false);
			// the stove above the tree, a right click, then the bed, clicked on the worker's cell while the game is paused (Space)
			Game.ChooseBuilding("Building_Stove");
			Game.ClickMap(above);
			Host.Frame(0.1f);
			Host.Click(1);
			Host.Frame();
			Game.ChooseBuilding("Building_Bed");
			Host.PressKey(KeyCode.Space);
			Host.Frame();
			// Read after the pause so the worker cannot step away between reading its cell and
			// clicking it.
			int key = npc.Key;
			Game.ClickMap(key);
			Host.Frame(0.1f);
			Host.Click(1);
			Host.PressKey(KeyCode.Space);
			Host.Frame();
			BuildingThing bed = map.Things.GetThingAtGrid(key, g_emThingType.Building) as BuildingThing;
			BuildingThing stove = map.Things.GetThingAtGrid(above, g_emThingType.Building) as BuildingThing;
			Assert.Equal("Building_Bed", bed?.def.Name);
			Assert.Equal("Building_Stove", stove?.def.Name);
			Assert.True(Game.RunClosingTalks(() => bed.BuildingState == g_emBuildingState.Working && stove.BuildingState == g_emBuildingState.Working, 1200));
			Assert.True(bed.IsValid && stove.IsValid);
			// The worker stood on the bed's cell and now stands elsewhere.
			Assert.NotEqual(key, npc.Key);
			Assert.Empty(Host.Exceptions);
		}

		// The player drags over the map from one cell to another, as the host's drag-map does.
		private static void DragMap(int from, int to)
		{
			Program.DragMap(GridMgr.Inst.Grid2Postion(from), GridMgr.Inst.Grid2Postion(to));
		}

		// An area chosen in the main menu's Areas list (Wnd_GameMain.__clickSelectList: CMDType "Area").
		private static void ChooseArea(g_emUICommandType type)
		{
			Game.Click("Wnd_GameMain/MainMenu/Areas");
			// Takes the row by the area's index in the menu data, so the click follows the list's
			// order whatever it is.
			Game.Click("Wnd_GameMain/MainList/List/" + UILogicMgr.Instance.MainMenuListDatas["Areas"]["Main"].FindIndex(d => d.ObjName == type.ToString()));
			Game.CloseHelp();
		}

		[Fact]
		public void LooseItemsAreCarriedIntoADrawnStorageArea()
		{
			Game.NewGame();
			// Only items lying on the ground with a carry command count as loose.
			List<ItemThing> loose = ThingMgr.Instance.GetThingList(g_emThingType.Item).OfType<ItemThing>().Where(t => t.IsValid && t.AtG && t.CheckCommandSingle("Carry", true) != null).ToList();
			Assert.NotEmpty(loose);
			int corner = Game.FreeRectNear(Game.Workers()[0], 3, 3);
			int[] c = GridMgr.Inst.Key2P(corner);
			ChooseArea(g_emUICommandType.AreaStorage);
			// A drag from the corner to two cells on in both directions covers 3×3 = 9 cells.
			DragMap(corner, GridMgr.Inst.P2Key(c[0] + 2, c[1] + 2));
			Game.CloseHelp();
			AreaBase area = AreaMgr.Instance.CheckArea(corner, "Storage");
			Assert.NotNull(area);
			Assert.Equal(9, area.m_lisGrids.Count);
			Func<List<Thing>> stored = () => ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.IsValid && t.AtG && AreaMgr.Instance.CheckArea(t.Key, "Storage") == area).ToList();
			// The area starts empty, so anything later found in it was carried there.
			Assert.Empty(stored());
			Assert.True(Game.RunUntil(() => stored().Count > 0, 600));
			foreach (Thing t in stored())
				Assert.Contains(t.def.Name, loose.Select(l => l.def.Name));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MineCommandOnARockNoWorkerCanReachIsNotTaken()
		{
			Game.NewGame();
			// a rock walled in by eight finished walls, set up with the game's own calls
			Map map = World.Instance.map;
			int corner = Game.FreeRectNear(Game.Workers()[0], 3, 3);
			int[] c = GridMgr.Inst.Key2P(corner);
			for (int x = 0; x < 3; x++)
				for (int y = 0; y < 3; y++)
				{
					// The ring of a 3×3 square leaves out the centre, giving 8 walls. BuildFinish
					// makes each one finished at once.
					if (x != 1 || y != 1)
						ThingMgr.Instance.AddBuildingThing(GridMgr.Inst.P2Key(c[0] + x, c[1] + y), "Building_Wall", map, "Item_Wood", g_emThingDir.Down, XiaWorld.Fight.g_emFightCamp.Player).BuildFinish();
				}
			PlantThing rock = ThingMgr.Instance.AddPlantThing(GridMgr.Inst.P2Key(c[0] + 1, c[1] + 1), "Plant_StoneMine", map);
			Host.Frame();
			// A path check of 0 for every worker means no worker can reach the rock.
			Assert.All(Game.Workers(), n => Assert.Equal(0, map.CheckPath(n, rock.Key)));
			Command cmd = rock.AddCommandIfNotExist("Mine");
			Assert.NotNull(cmd);
			// 120 half-second frames (60 seconds of frames), checked after every frame, not only
			// at the end.
			for (int i = 0; i < 120; i++)
			{
				Host.Frame(0.5f);
				Assert.Null(WorkerOn(cmd));
			}
			Assert.True(cmd.IsValid());
			// An unreachable command stays unlocked and open rather than held by a worker who
			// cannot get there.
			Assert.False(cmd.IsLocked);
			Assert.True(rock.IsValid);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void LockedCommandIsTakenByOneWorkerOnly()
		{
			Game.NewGame();
			PlantThing rock = Game.Nearest("Plant_StoneMine");
			Command cmd = rock.AddCommandIfNotExist("Mine");
			Assert.True(Game.RunUntil(() => WorkerOn(cmd) != null, 60));
			Npc miner = WorkerOn(cmd);
			Assert.True(cmd.m_cLock.IsLockedBy(miner));
			// While the lock is held, the search (radius 10000) finds nothing for any other
			// worker.
			Assert.All(Game.Workers().Where(n => n != miner), n => Assert.Null(CommandMgr.Instance.FindCommand("Mine", n.Key, 10000, n)));
			Assert.True(Game.RunUntil(() =>
			{
				// Checked on every step until the rock is gone: never two workers on the command
				// at once.
				Assert.True(Game.Workers().Count(n => n.JobEngine.CurJob != null && n.JobEngine.CurJob.CMD == cmd) <= 1);
				return !rock.IsValid;
			}, 600));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void CancelClickedOnAMinedRockStopsTheMiner()
		{
			Game.NewGame();
			PlantThing rock = Game.Nearest("Plant_StoneMine");
			Command cmd = rock.AddCommandIfNotExist("Mine");
			// Waits until the miner is actually at ToilMine, so the cancel cuts into work in
			// progress.
			Assert.True(Game.RunUntil(() => WorkerOn(cmd) != null && WorkerOn(cmd).JobEngine.CurJob.GetCurToil() is ToilMine, 200));
			Npc miner = WorkerOn(cmd);
			JobBase job = miner.JobEngine.CurJob;
			Game.ChooseCommand("CancelCMD");
			Game.ClickMap(rock.Key);
			// The cancel click takes effect at once, before any frame runs.
			Assert.False(cmd.IsValid());
			Assert.Null(rock.CheckCommandSingle("Mine", true));
			Assert.True(Game.RunUntil(() => job.IsFinished, 10));
			// Finished but not done: the job ended without completing.
			Assert.False(job.Did);
			Assert.NotSame(job, miner.JobEngine.CurJob);
			// Counted after the cancel. 100 half-second frames must add no stone.
			int stones = Game.ItemCount("Item_Rock");
			for (int i = 0; i < 100; i++)
				Host.Frame(0.5f);
			Assert.True(rock.IsValid);
			Assert.Equal(stones, Game.ItemCount("Item_Rock"));
			Assert.Null(WorkerOn(cmd));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DismantleClickedOnABuiltWallGivesItsWoodBack()
		{
			Game.NewGame();
			int key = Game.FreeCellNear(Game.Workers()[0], 3, 0);
			BuildingThing wall = ThingMgr.Instance.AddBuildingThing(key, "Building_Wall", World.Instance.map, "Item_Wood", g_emThingDir.Down, XiaWorld.Fight.g_emFightCamp.Player);
			Assert.True(Game.RunUntil(() => wall.BuildingState == g_emBuildingState.Working, 1200), wall.BuildingState.ToString());
			int wood = Game.ItemCount("Item_Wood");
			Game.ChooseCommand("Dismantle");
			Game.ClickMap(key);
			Command cmd = wall.CheckCommandSingle("Dismantle", true);
			Assert.NotNull(cmd);
			Assert.True(Game.RunUntil(() => !wall.IsValid, 600));
			Assert.Null(World.Instance.map.Things.GetThingAtGrid(key, g_emThingType.Building));
			// Only more wood than before is required, not the whole cost back.
			Assert.True(Game.ItemCount("Item_Wood") > wood);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PlantAreaIsSownAndItsRipeCropHarvested()
		{
			Game.NewGame();
			int corner = Game.FreeRectNear(Game.Workers()[0], 2, 2);
			int[] c = GridMgr.Inst.Key2P(corner);
			ChooseArea(g_emUICommandType.AreaPlant);
			// A 2×2 drag, from the corner to one cell on in both directions.
			DragMap(corner, GridMgr.Inst.P2Key(c[0] + 1, c[1] + 1));
			Game.CloseHelp();
			AreaPlant area = AreaMgr.Instance.CheckArea(corner, "Plant") as AreaPlant;
			Assert.NotNull(area);
			// the crop picked in the area's panel: a right click back to selection, the area clicked, 种植物, 水稻 (Wnd_SelectThing)
			Host.Click(1);
			Host.Frame();
			Game.ClickMap(corner);
			Game.Click("Wnd_GameMain/thinginfo/cmdbnts/0");
			Game.Click("Wnd_SelectThing/things/0");
			Assert.Equal("Plant_Rice", area.PlantName);
			Func<PlantThing> crop = () => World.Instance.map.Things.GetThingAtGrid(corner, g_emThingType.Plant) as PlantThing;
			Assert.True(Game.RunUntil(() => crop() != null && crop().def.Name == "Plant_Rice", 600));
			PlantThing rice = crop();
			Assert.True(rice.IsAlive);
			Assert.False(rice.IsRiped);
			// days of growing later
			rice.GrowProgress = 100;
			rice.HarvestProgress = 100;
			int grain = Game.ItemCount("Item_Rice");
			Assert.True(Game.RunUntil(() => rice.CheckCommandSingle("Harvest", true) != null, 20));
			// At least 10 more rice. The message shows the count against the start.
			Assert.True(Game.RunUntil(() => Game.ItemCount("Item_Rice") >= grain + 10, 600), Game.ItemCount("Item_Rice") + "/" + grain);
			Assert.Empty(Host.Exceptions);
		}
	
		[Fact]
		public void HomeFoodOrderedAtAStoveIsCookedFromRice()
		{
			Game.NewGame();
			Npc worker = Game.Workers()[0];
			int key = Game.FreeCellNear(worker, 3, 0);
			// a stove planned in stone, the stone for it lying by the worker: the workers build it
			BuildingThing stove = ThingMgr.Instance.AddBuildingThing(key, "Building_Stove", World.Instance.map, "Item_Rock", g_emThingDir.Down, XiaWorld.Fight.g_emFightCamp.Player);
			// 15 stones by the worker supply the stone the planned stove is made of.
			World.Instance.map.DropItems("Item_Rock", null, 15, worker.Key);
			Assert.True(Game.RunUntil(() => stove.BuildingState == g_emBuildingState.Working, 1200), stove.BuildingState.ToString());
			Assert.NotNull(stove.ProduceMachine);
			int rice = Game.ItemCount("Item_Rice");
			// the player clicks the stove on the map, then its produce button (ThingUIProduceItem), then the dish
			Game.CloseDialogs();
			Assert.True(Game.RunUntil(() => Game.NoOneBy(stove.Key), 100));
			Game.ClickMap(stove.Key);
			Assert.Same(stove, UILogicMode_Select.Instance.CurSelectThing);
			Game.ClickCommand("生产");
			Assert.True(Wnd_BuildingProduce.Instance.isShowing);
			Game.Click("Wnd_BuildingProduce/SelectList/0");
			// The one click queues exactly one task.
			Assert.Equal(1, stove.ProduceMachine.GetTaskCount());
			Game.CloseHelp();
			// a dish cooked well, or spoilt into a horrible meal by an unskilled cook (ToilMakeItem)
			Func<int> meals = () => Game.ItemCount("Item_HomeFood") + Game.ItemCount("Item_HorribleMeal") + Game.ItemCount("Item_DeliciousFood");
			Assert.True(Game.RunUntil(() => meals() > 0, 1200), "tasks " + stove.ProduceMachine.GetTaskCount());
			// At least 4 rice used for the dish.
			Assert.True(Game.ItemCount("Item_Rice") <= rice - 4);
			// The queue is empty once the dish is made.
			Assert.Equal(0, stove.ProduceMachine.GetTaskCount());
			Assert.Empty(Host.Exceptions);
		}
	}
}
