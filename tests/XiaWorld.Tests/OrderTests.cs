using System;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	// The player's orders: the Areas menu, the command bar and its Ctrl keys (UILogicMode_Global), each carried out by the
	// disciples to its result in the world.
	public class OrderTests
	{
		// A 3 x 3 storage area the player drew before, near the workers.
		private static AreaBase StorageArea()
		{
			// FreeRectNear gives the corner key of a free 3 x 3 block. The loops add every cell
			// from that corner, so a corner at (10,5) covers (10..12, 5..7), nine cells in all.
			int corner = Game.FreeRectNear(Game.Workers()[0], 3, 3);
			int[] c = GridMgr.Inst.Key2P(corner);
			AreaBase area = AreaMgr.Instance.CreateArea("Storage", corner, World.Instance.map);
			for (int x = 0; x < 3; x++)
				for (int y = 0; y < 3; y++)
					area.AddGrid(GridMgr.Inst.P2Key(c[0] + x, c[1] + y));
			return area;
		}

		private static List<Thing> Stored(AreaBase area)
		{
			// An item counts only if it lies on the ground inside this very area. CheckArea's
			// result is compared by reference, so items in any other storage area are left out.
			return ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.IsValid && t.AtG && AreaMgr.Instance.CheckArea(t.Key, "Storage") == area).ToList();
		}

		// Ctrl and the key pressed together, as UILogicMode_Global reads them.
		private static void CtrlKey(KeyCode key)
		{
			// Ctrl goes down before the letter and both are read in one frame, as
			// UILogicMode_Global expects for a combination.
			Host.PressKey(KeyCode.LeftControl);
			Host.PressKey(key);
			Host.Frame();
			// The help shown on entering a command mode is closed first. Then the mode check fails
			// if the combination is not bound to a command.
			Game.CloseHelp();
			Assert.Equal(g_emUILogicMode.Command, UILogicMgr.Instance.Mode);
		}

		[Fact]
		public void HarvestOrderedWithCtrlGOnARipeBushYieldsItsProduceCarriedToStorage()
		{
			Game.NewGame();
			PlantThing bush = Game.Nearest("Plant_Berry");
			// Both progress values at 100 make the bush ready, so the harvest order applies to it.
			bush.GrowProgress = 100;
			bush.HarvestProgress = 100;
			// The count is taken before the order, so the +4 below measures only this bush's
			// yield.
			int cabbage = Game.ItemCount("Item_Cabbage");
			AreaBase area = StorageArea();
			CtrlKey(KeyCode.G);
			Game.ClickMap(bush.Key);
			Command cmd = bush.CheckCommandSingle("Harvest", true);
			Assert.NotNull(cmd);
			Assert.True(Game.RunUntil(() => !cmd.IsValid(), 600));
			Assert.False(bush.IsValid);
			Assert.Equal(cabbage + 4, Game.ItemCount("Item_Cabbage"));
			// the whole pile is carried into the sect's storage
			Assert.True(Game.RunUntil(() => Stored(area).Any(t => t.def.Name == "Item_Cabbage"), 600));
			// The count after the carry equals the count after the harvest, so hauling to storage
			// moves the produce without adding or losing any.
			Assert.Equal(cabbage + 4, Game.ItemCount("Item_Cabbage"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void CutoffOrderedWithCtrlEOrTheBarClearsABushAndGrass()
		{
			Game.NewGame();
			PlantThing bush = Game.Nearest("Plant_Berry");
			CtrlKey(KeyCode.E);
			Game.ClickMap(bush.Key);
			Command cmd = bush.CheckCommandSingle("Cutoff", true);
			Assert.NotNull(cmd);
			Assert.True(Game.RunUntil(() => !bush.IsValid, 600));
			// No plant is left on the cell, not just this bush.
			Assert.Null(World.Instance.map.Things.GetThingAtGrid(bush.Key, g_emThingType.Plant));
			// a tuft of grass, ordered cut from the command bar's 收割
			PlantThing grass = Game.Nearest("Plant_Grass");
			// Here the order comes from the command bar rather than Ctrl+E, so both ways in are
			// covered.
			Game.ChooseCommand("Cutoff");
			Game.ClickMap(grass.Key);
			Assert.NotNull(grass.CheckCommandSingle("Cutoff", true));
			Assert.True(Game.RunUntil(() => !grass.IsValid, 600));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void HuntingOrderedWithCtrlHOnARabbitKillsIt()
		{
			Game.NewGame();
			// one of the rabbits the biome put on the map, come near the sect where the player sees it
			Npc rabbit = ThingMgr.Instance.NpcList.First(n => n.Race.Name == "Rabbit");
			rabbit.SetPostion(Game.FreeCellNear(Game.Workers()[0], 3, 0));
			CtrlKey(KeyCode.H);
			// the pointer on the rabbit where it is drawn, then the click
			Game.ClickMap(rabbit.view.transform.position);
			Assert.NotNull(rabbit.CheckCommandSingle("Hunting", false));
			// Picking up the job is given 200, and the kill up to 1200, since the chase takes
			// longer.
			Assert.True(Game.RunUntil(() => Game.Workers().Any(n => n.JobEngine.IsInJob("JobHunting")), 200));
			Assert.True(Game.RunUntil(() => rabbit.IsDeath, 1200));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void MeltingOrderedWithCtrlYOnAPileAndAFabaoIsDoneByADiscipleWhoGetsTheFabaosLingStones()
		{
			Game.NewGame();
			Npc npc = Game.Workers()[0];
			// The melting is to be done by a disciple, so the worker is raised to that rank.
			npc.ChangeRank(g_emNpcRank.Disciple);
			int key = Game.FreeCellNear(Game.Workers()[0], 2, 0);
			ItemThing pile = World.Instance.map.DropItems("Item_Wood", null, 5, key)[0];
			// the fabao ThingMgr.EquptNpc handed the opening's teacher, filled to its ling limit, laid down by the pile
			Npc teacher = ThingMgr.Instance.NpcList.Single(n => n.Reaincarnate == 10000);
			ItemThing fabao = teacher.Equip.GetEquip(g_emEquipType.AtkFabao);
			// 1000 ling is the precondition for the stone count below: 1000 / 500 = 2 stones.
			Assert.Equal(1000f, fabao.LingV);
			teacher.Equip.UnEquipItem(fabao, true, Game.FreeCellNear(Game.Workers()[0], 4, 0));
			// One frame lets the unequipped fabao land on the map before it is clicked.
			Host.Frame();
			CtrlKey(KeyCode.Y);
			Game.ClickMap(pile.Key);
			// One Ctrl+Y mode marks both the pile and the fabao.
			Game.ClickMap(fabao.Key);
			Command cmd = pile.CheckCommandSingle("Melting", true);
			Assert.NotNull(cmd);
			Assert.NotNull(fabao.CheckCommandSingle("Melting", true));
			Assert.True(Game.RunClosingTalks(() => !pile.IsValid && !fabao.IsValid, 600));
			Assert.False(cmd.IsValid());
			// one ling stone for each 500 ling it held, and the square of its rate (JobMelting)
			Assert.Equal(2 + fabao.Rate * fabao.Rate, Game.ItemCount("Item_LingStone"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ExploreOrderedWithCtrlFSendsAWorkerIntoTheDark()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc npc = Game.Workers()[0];
			// This scans up to 30 cells east of the worker on his row, e.g. (41,20) to (70,20)
			// from (40,20). First throws if none is both dark and walkable.
			int key = Enumerable.Range(1, 30).Select(r => GridMgr.Inst.P2Key(GridMgr.Inst.Key2P(npc.Key)[0] + r, GridMgr.Inst.Key2P(npc.Key)[1]))
				.First(k => map.IsInDark(k) && map.CheckGridWalkAble(k));
			CtrlKey(KeyCode.F);
			Game.ClickMap(key);
			Assert.True(Game.RunUntil(() => Game.Workers().Any(n => n.JobEngine.CurJob is JobExplore), 100));
			// The job is held so it can still be watched after the worker moves on to another.
			JobBase job = Game.Workers().First(n => n.JobEngine.CurJob is JobExplore).JobEngine.CurJob;
			Assert.True(Game.RunUntil(() => job.IsFinished, 600));
			// Did tells a completed exploration from one that was dropped.
			Assert.True(job.Did);
			Assert.False(map.IsInDark(key));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void PutOutFireClickedOnABurningTreeQuenchesIt()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			PlantThing tree = Game.Nearest("Plant_Tree");
			map.Spread.AddFireAtKey(tree.Key, 1, true);
			// The dump must list the 灭火 command once something burns.
			Assert.Contains("\"灭火\"", UITest.Dump());
			Game.ChooseCommand("OutFire");
			Game.ClickMap(tree.Key);
			// Any NPC may take the fire, not only a worker.
			Assert.True(Game.RunUntil(() => ThingMgr.Instance.NpcList.Any(n => n.JobEngine.CurJob is JobOutFire), 100));
			Assert.True(Game.RunUntil(() => map.Spread.GetSpreadPower(tree.Key, g_emSpreadKind.Fire) == 0, 600));
			// The tree must survive the fire once it is put out.
			Assert.True(tree.IsValid);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RemoveFloorOrderedWithCtrlUBaresTheGround()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			Npc npc = Game.Workers()[0];
			// the nearest bare sand (harder to walk on than a floor), still in the dark: the player has it explored (Ctrl+F)
			int key = GridMgr.Inst.GetAroundGrid(npc.Key, 20, false).Where(k => map.Terrain.GetTerrain(k).Name == "Sand" && map.Things.GetThingsAtGrid(k) == null && map.CheckPath(npc, k) != 0)
				.OrderBy(k => GridMgr.Inst.sqrDistance(k, npc.Key)).First();
			// The ground and the walk cost are saved now, so both can be checked after the floor
			// is laid and again after it is removed.
			TerrainDef ground = map.Terrain.GetTerrain(key);
			int cost = map.GetNodeWalkCost(key);
			CtrlKey(KeyCode.F);
			Game.ClickMap(key);
			Assert.True(Game.RunUntil(() => !map.IsInDark(key), 600));
			// the wooden floor chosen in the build menu and placed on the cell: a worker lays it
			Game.ChooseBuilding("WoodFloor");
			Game.ClickMap(key);
			Assert.True(Game.RunUntil(() => map.Terrain.GetTerrain(key).Name == "WoodFloor", 600));
			// Only the terrain's share of the cost changes. With cost 12, sand 5 and floor 1, the
			// floored cell costs 8.
			Assert.Equal(cost - ground.PathCost + map.Terrain.GetTerrain(key).PathCost, map.GetNodeWalkCost(key));
			CtrlKey(KeyCode.U);
			Game.ClickMap(key);
			// The same TerrainDef must come back, not just one with the same name.
			Assert.True(Game.RunUntil(() => map.Terrain.GetTerrain(key) == ground, 600));
			Assert.Equal(cost, map.GetNodeWalkCost(key));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RemoveFloorCancelledBeforeItIsDoneKeepsTheFloor()
		{
			Game.NewGame();
			Map map = World.Instance.map;
			int key = Game.FreeCellNear(Game.Workers()[0], 2, 0);
			// a wooden floor laid from the build menu
			Game.ChooseBuilding("WoodFloor");
			Game.ClickMap(key);
			Assert.True(Game.RunUntil(() => map.Terrain.GetTerrain(key).Name == "WoodFloor", 600));
			// the removal ordered with Ctrl+U, then cancelled from the command bar while a worker is at it
			CtrlKey(KeyCode.U);
			Game.ClickMap(key);
			// The wait lasts until the removal toil runs, so the cancel hits work in progress and
			// not a queued job.
			Assert.True(Game.RunUntil(() => Game.Workers().Any(n => n.JobEngine.CurJob is JobRemoveFloor && n.JobEngine.CurJob.GetCurToil() is ToilRemoveFloor), 200));
			JobBase job = Game.Workers().First(n => n.JobEngine.CurJob is JobRemoveFloor).JobEngine.CurJob;
			Game.ChooseCommand("CancelCMD");
			Game.ClickMap(key);
			Assert.True(Game.RunUntil(() => job.IsFinished, 10));
			// Did false shows the job ended without completing.
			Assert.False(job.Did);
			// 100 frames of 0.5 give time for any follow-up. The floor must still be there
			// afterwards.
			for (int i = 0; i < 100; i++)
				Host.Frame(0.5f);
			Assert.Equal("WoodFloor", map.Terrain.GetTerrain(key).Name);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void RemoveStorageAreaChosenInTheAreasMenuTakesTheCellOut()
		{
			Game.NewGame();
			int key = Game.FreeCellNear(Game.Workers()[0], 2, 0);
			AreaBase area = AreaMgr.Instance.CreateArea("Storage", key, World.Instance.map);
			area.AddGrid(key);
			// The area is two cells, this one and the one above it. Removing one must leave the
			// area in place with the other.
			area.AddGrid(GridMgr.Inst.GetGrid(key, g_emGridDir.Up, false));
			Game.Click("Wnd_GameMain/MainMenu/Areas");
			// The row is found by its name in the menu data, not a fixed position. The title check
			// confirms it is the right row.
			int index = UILogicMgr.Instance.MainMenuListDatas["Areas"]["Main"].FindIndex(d => d.ObjName == "RemoveStorageArea");
			Assert.Equal("取消仓库区", Wnd_GameMain.Instance.UIInfo.m_MainList.m_List.GetChildAt(index).asButton.title);
			Game.Click("Wnd_GameMain/MainList/List/" + index);
			Game.CloseHelp();
			Assert.Equal(g_emUILogicMode.Command, UILogicMgr.Instance.Mode);
			Game.ClickMap(key);
			Assert.Null(AreaMgr.Instance.CheckArea(key, "Storage"));
			Assert.Single(area.m_lisGrids);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void StorageAreaFilterChangedInItsPanelKeepsOutTheUncheckedItems()
		{
			Game.NewGame();
			// Rice must be among the carriable items on the ground. Otherwise keeping it out would
			// prove nothing.
			List<ItemThing> loose = ThingMgr.Instance.GetThingList(g_emThingType.Item).OfType<ItemThing>().Where(t => t.IsValid && t.AtG && t.CheckCommandSingle("Carry", true) != null).ToList();
			Assert.Contains(loose, l => l.def.Name == "Item_Rice");
			// the player pauses the game (Space) while he lays the area out, selects it, opens its filter (仓库筛选), unchecks
			// ingredients (rice) among the consumables and closes it
			Host.PressKey(KeyCode.Space);
			Host.Frame();
			AreaBase area = StorageArea();
			Game.ClickMap(area.m_lisGrids[0]);
			Assert.Same(area, UILogicMode_Select.Instance.CurSelectArea);
			Game.Click("Wnd_GameMain/thinginfo/cmdbnts/0");
			Assert.True(Wnd_StorageArea.Instance.isShowing);
			Game.Click("Wnd_StorageArea/n25/3/n17/2");
			// The dump confirms that the clicked entry is the ingredients one.
			Assert.Contains("[2]: Button \"食物原料\"\n", UITest.Dump());
			Game.Click("Wnd_StorageArea/frame/n5");
			Assert.Contains((int)g_emItemLable.Ingredient, ((AreaStorage)area).ExcludeItemLable);
			Host.PressKey(KeyCode.Space);
			Host.Frame();
			// Waiting until something is stored keeps the rice check from passing on an empty
			// area.
			Assert.True(Game.RunUntil(() => Stored(area).Count > 0, 600));
			Assert.DoesNotContain(Stored(area), t => t.def.Name == "Item_Rice");
			Assert.Empty(Host.Exceptions);
		}
	}
}
