using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	// The world's own systems that run by themselves in a running game: clock and seasons, weather and snow, the event
	// driver, map stories, plants, fire, rooms, the warehouse, Lua mods.
	public class WorldTests
	{
		static World W => World.Instance;
		static Map M => World.Instance.map;

		static List<Wnd_StorySelect> Stories()
		{
			return GRoot.inst.GetChildren().OfType<Wnd_StorySelect>().ToList();
		}

		// Sets the clock with the game's own SetDay and lets the world step a frame (the temperature is worked out per frame).
		static void SetDay(int yearday, float hour)
		{
			W.SetDay(yearday, hour);
			// A short 0.02 frame is enough for the temperature to follow the new clock.
			Host.Frame(0.02f);
		}

		// A free cell near the sect's born place: nothing on it, walkable, not water.
		static int FreeKey(int from, int r, System.Func<int, bool> more = null)
		{
			// First throws if no cell within r passes, and an empty thing list counts the same as
			// none.
			return GridMgr.Inst.GetAroundGrid(from, r).First(k => (M.Things.GetThingsAtGrid(k) == null || M.Things.GetThingsAtGrid(k).Count == 0)
				&& M.CheckGridWalkAble(k) && !M.Terrain.GetTerrain(k).IsWater && (more == null || more(k)));
		}

		// The help the game pops the first time (a talk panel that pauses the game) closes on a click.
		static void CloseHelp()
		{
			// The click runs only while the panel shows. The trailing false keeps the condition
			// false, so the wait ends only once the panel has really closed.
			Assert.True(Game.RunUntil(() => !Wnd_TalkPanel.Instance.isShowing || UITest.Click("Wnd_TalkPanel/Txt") && false, 20), UITest.LastError);
		}

		static void CloseStories()
		{
			// Same pattern as CloseHelp: the first choice is clicked until no story window is
			// left.
			Assert.True(Game.RunUntil(() => Stories().Count == 0 || UITest.Click("Wnd_StorySelect/selection/0") && false, 40), UITest.LastError);
		}

		[Fact]
		public void DaysTurnTheSeasonsAndTheYearWithLightAndTemperature()
		{
			Game.NewGame();
			WeatherMapData weather = W.Weather;
			Assert.Equal(60, weather.YearLength);

			// the last day of spring turns into summer at midnight; the day count goes on
			int day = W.DayCount;
			// 0.1 hour before midnight, so the run below crosses into the next day.
			SetDay(weather.SummerStart - 1, 23.9f);
			Assert.Equal(g_emSeason.Spring, weather.GetSeason());
			Assert.True(Game.RunUntil(() => W.DayCount > day, 200));
			Assert.Equal(g_emSeason.Summer, weather.GetSeason());
			// Year days count from 0: the day after SummerStart - 1 is SummerStart.
			Assert.Equal(weather.SummerStart, W.YearDayCount);

			// light: noon is bright, midnight dark; temperature: summer noon warm, winter night freezing
			SetDay(weather.SummerStart + 7, 12f);
			float noonLight = weather.GetLight();
			float summerNoon = M.GetGlobleTemperature();
			SetDay(weather.SummerStart + 7, 0.5f);
			Assert.True(noonLight > weather.GetLight());
			Assert.True(W.IsNight());
			SetDay(weather.WinterStart + 7, 12f);
			Assert.Equal(g_emSeason.Winter, weather.GetSeason());
			// The summer value was read earlier; only the winter temperature is read now.
			Assert.True(summerNoon > 20f, "summer noon " + summerNoon);
			Assert.True(M.GetGlobleTemperature() < summerNoon);
			SetDay(weather.WinterStart + 7, 2f);
			Assert.True(M.GetGlobleTemperature() < 0f, "winter night " + M.GetGlobleTemperature());

			// a year has YearLength days: the last day of winter turns into the first day of spring of the next year
			int year = W.YearCount;
			day = W.DayCount;
			SetDay(weather.YearLength - 1, 23.9f);
			Assert.Equal(g_emSeason.Winter, weather.GetSeason());
			Assert.True(Game.RunUntil(() => W.DayCount > day, 200));
			Assert.Equal(year + 1, W.YearCount);
			// The day after YearLength - 1 is day 0, so a year of 60 days runs 0 to 59.
			Assert.Equal(0, W.YearDayCount);
			Assert.Equal(g_emSeason.Spring, weather.GetSeason());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheOpeningRainstormRainsWithThunderAndEnds()
		{
			Game.NewGame();
			WeatherMapData weather = W.Weather;
			// the opening brings a long rainstorm a minute after the teacher arrives
			Assert.True(Game.RunUntil(() => weather.Weathers.Any(d => d.Name == "Rainstorm_Long"), 1000));
			Assert.Equal(g_emWeatherKind.Rain, weather.CurWeather);
			Assert.True(weather.ThunderValue > 0);
			// one weather of a kind at a time: an overcast sky cannot begin under the storm, a blessing can
			Assert.False(weather.BeginWeather("Overcast", didnow: true));
			Assert.True(weather.BeginWeather("ZuShiBiHu", didnow: true));
			Assert.Equal(2, weather.Weathers.Count);
			// it lasts one to two days, then the sky clears
			float begin = W.TolSecond;
			// One-second steps, at most 2 × 1200 + 100 of them.
			Assert.True(Game.RunUntil(() => !weather.Weathers.Any(d => d.Name == "Rainstorm_Long"), 2 * 1200 + 100, 1f));
			// With 600 seconds to a day (as in the driver test), 500 to 1250 covers just under one
			// day up to a little over two.
			Assert.InRange(W.TolSecond - begin, 500f, 1250f);
			Assert.Equal(g_emWeatherKind.None, weather.CurWeather);
			Assert.Equal(0f, weather.ThunderValue);
			Assert.Empty(weather.Weathers);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void SnowLiesInWinterOutsideAndMeltsWhenItWarms()
		{
			Game.NewGame();
			WeatherMapData weather = W.Weather;
			// Clears the opening's weather so only the weathers begun here count.
			weather.ClearAllWeather();
			Host.Frame();
			SetDay(weather.WinterStart + 7, 1f);
			// a weather comes only in its temperatures: snow in the frost, no rain
			Assert.True(weather.CheckWeatherHappen("Snow"));
			Assert.False(weather.CheckWeatherHappen("Rain"));
			// rain in the frost falls as snow
			Assert.True(weather.BeginWeather("Rain", didnow: true));
			Host.Frame();
			Assert.Equal(g_emWeatherKind.Snow, weather.CurWeather);
			int key = M.BornCenter;
			Assert.True(Game.RunUntil(() => M.Snow.GetSnow(key) >= 10, 200));
			// summer: the snow melts away
			weather.ClearAllWeather();
			Host.Frame();
			SetDay(weather.SummerStart + 7, 12f);
			Assert.False(weather.CheckWeatherHappen("Snow"));
			Assert.True(weather.CheckWeatherHappen("Rain"));
			Assert.True(Game.RunUntil(() => M.Snow.GetSnow(key) == 0, 400));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AnEventFiresAtItsTimeOnceAndBringsAWalker()
		{
			Game.NewGame();
			int npcs = M.Things.GetActiveNpcs().Count;
			int stories = Stories().Count;
			// the driver's "Visit" kind: a passer-by, due in 20 seconds
			GameEventMgr.EventData ev = GameEventMgr.Instance.AddEvent(20003, W.TolSecond + 20f);
			Assert.Equal("Visit", ev.Kind);
			// The walker is not there yet after this first stretch, though the event is due at
			// +20.
			Game.RunUntil(() => false, 30);
			Assert.Equal(npcs, M.Things.GetActiveNpcs().Count);
			Assert.True(Game.RunUntil(() => M.Things.GetActiveNpcs().Count > npcs, 40));
			Assert.Contains(M.Things.GetActiveNpcs(), n => n.Rank == g_emNpcRank.Joiner);
			Assert.Equal(stories + 1, Stories().Count);
			Assert.Contains(ev.Desc, UITest.Dump());
			// once fired it is gone: no second walker, no second window
			int after = M.Things.GetActiveNpcs().Count;
			// A long run after the event: neither the walker count nor the window count may grow.
			Game.RunUntil(() => false, 200);
			Assert.Equal(after, M.Things.GetActiveNpcs().Count);
			Assert.Equal(stories + 1, Stories().Count);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheMenusDriverSchedulesEventsAsDaysPass()
		{
			Game.NewGame();
			Assert.Equal("EasyFate", GameEventMgr.Instance.GetCurDriver().Name);
			Assert.Equal(4f, GameEventMgr.Instance.GetCurDriver().BlankWeight);
			Assert.Equal(2f, GameEventMgr.Instance.GetCurDriver().AverageTimePerEvent);
			// days go by two at a time (the driver's average time per event) until it rolls an event
			int day = W.DayCount;
			// At most 30 rounds of two days each, stopping as soon as an event is rolled.
			for (int i = 0; i < 30 && GameEventMgr.Instance.GetRandomWillHappen() == null; i++)
			{
				day += 2;
				// spring all along: the season's messages are not this test's business
				W.SetDay(5, 23.99f, day - 1);
				Game.RunUntil(() => W.DayCount >= day, 10);
			}
			float[] ev = GameEventMgr.Instance.GetRandomWillHappen();
			Assert.NotNull(ev);
			// ev[0] holds the event ID and ev[1] its due time.
			GameEventMgr.EventData data = GameEventMgr.Instance.GetEventData((int)ev[0]);
			Assert.Contains(data.Kind, new[] { "Normal", "Visit" });
			// due two to three days later
			Assert.InRange(ev[1] - W.TolSecond, 2 * 600f - 10, 2.9f * 600f);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void AMapStoryShowsItsChoicesAndTheChoiceRuns()
		{
			Game.NewGame();
			Npc npc = M.Things.GetPlayerActiveNpcs()[0];
			int stories = Stories().Count;
			MapStoryMgr.Instance.TriggerStorySelection("Story_Hill1", npc);
			Host.Frame();
			Assert.Equal(stories + 1, Stories().Count);
			string screen = UITest.Dump();
			Assert.Contains("山中奇遇", screen);
			Assert.Contains(npc.Name + "在此地遇到一位老者", screen);
			Assert.Contains("上前攀谈", screen);
			Assert.Contains("绕道而行", screen);
			// Picks the second choice, retrying the click until the window takes it.
			Assert.True(Game.RunUntil(() => UITest.Click("Wnd_StorySelect/selection/1"), 20), UITest.LastError);
			Host.Frame();
			Assert.Equal(stories, Stories().Count);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void APlantGrowsRipensAndWithersInTheFrost()
		{
			Game.NewGame();
			WeatherMapData weather = W.Weather;
			SetDay(weather.SummerStart + 1, 8f);
			// The good plant is on soil within 8 cells, the poor one on sand within 60.
			PlantThing rice = ThingMgr.Instance.AddPlantThing(FreeKey(M.BornCenter, 8, k => M.Terrain.GetTerrain(k).Name == "Soil"), "Plant_Rice", M);
			PlantThing poor = ThingMgr.Instance.AddPlantThing(FreeKey(M.BornCenter, 60, k => M.Terrain.GetTerrain(k).Name == "Sand"), "Plant_Rice", M);
			Assert.Equal(g_emPlantState.Growing, rice.PlantState);
			Assert.Equal(0f, rice.GrowProgress);
			// six days to grow on good soil: a day of growing is a sixth (things step in turns); on sand it grows slower
			float start = W.TolSecond;
			// 600 seconds of game time (one day) in 2-second steps, at most 400 of them.
			Game.RunUntil(() => W.TolSecond - start >= 600f, 400, 2f);
			// A sixth of 100 is about 16.7. The bounds 12.5 to 19.2 allow for turn-based stepping.
			Assert.InRange(rice.GrowProgress, 100f / 6 * 0.75f, 100f / 6 * 1.15f);
			Assert.InRange(poor.GrowProgress, 1f, rice.GrowProgress / 2);
			Assert.Equal(g_emPlantWitherReason.None, rice.WitherReason);
			// grown, it ripens, then it is ripe for harvest
			rice.GrowProgress = 99.9f;
			Assert.True(Game.RunUntil(() => rice.PlantState == g_emPlantState.Riping, 100));
			Assert.False(rice.IsRiped);
			rice.HarvestProgress = 99.9f;
			Assert.True(Game.RunUntil(() => rice.PlantState == g_emPlantState.Riped && rice.IsRiped, 100));

			// the first year's winter is milder; from the second year on, before dawn the frost is below what rice bears
			PlantThing young = ThingMgr.Instance.AddPlantThing(FreeKey(M.BornCenter, 8), "Plant_Rice", M);
			SetDay(weather.WinterStart + 7, 4.5f);
			float firstYear = M.GetGlobleTemperature();
			// YearCount 1 is the second year. The same day and hour then read 5 degrees colder,
			// checked to two decimals.
			W.YearCount = 1;
			SetDay(weather.WinterStart + 7, 4.5f);
			Assert.Equal(firstYear - 5f, M.GetGlobleTemperature(), 2);
			float hp = young.Hp;
			float grow = young.GrowProgress;
			Game.RunUntil(() => false, 60);
			Assert.True(M.GetTemperature(young.Key) < -10f, "temperature " + M.GetTemperature(young.Key));
			Assert.Equal(g_emPlantWitherReason.Temperature, young.WitherReason);
			// Withering in the frost stops growth and costs hp.
			Assert.Equal(grow, young.GrowProgress);
			Assert.True(young.Hp < hp);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void FireBurnsATreeDownAndGoesOut()
		{
			Game.NewGame();
			PlantThing tree = null;
			foreach (Thing t in ThingMgr.Instance.GetThingList(g_emThingType.Plant))
			{
				if (t.AtG && t.def.Name == "Plant_Tree")
				{
					tree = (PlantThing)t;
					break;
				}
			}
			Assert.NotNull(tree);
			M.Spread.AddFireAtKey(tree.Key, 1);
			Assert.Equal(1, M.Spread.GetSpreadPower(tree.Key, g_emSpreadKind.Fire));
			Game.RunUntil(() => false, 20);
			// The fire started at power 1 and has grown.
			Assert.True(M.Spread.GetSpreadPower(tree.Key, g_emSpreadKind.Fire) > 1);
			Assert.True(tree.Hp < tree.MaxHp);
			Assert.True(Game.RunUntil(() => M.Spread.GetSpreadPower(tree.Key, g_emSpreadKind.Fire) == 0, 600));
			Assert.Equal(g_emPlantState.FireDie, tree.PlantState);
			// bare ground does not catch fire
			int bare = FreeKey(M.BornCenter, 10);
			M.Spread.AddFireAtKey(bare, 1);
			// Fire added to a cell with nothing on it keeps power 0.
			Assert.Equal(0, M.Spread.GetSpreadPower(bare, g_emSpreadKind.Fire));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheSectPutsOutAFireThePlayerMarks()
		{
			Game.NewGame();
			List<Npc> npcs = M.Things.GetPlayerActiveNpcs();
			// a tree a few steps from the sect catches fire; the player marks it to be put out
			PlantThing tree = (PlantThing)ThingMgr.Instance.GetThingList(g_emThingType.Plant)
				.Where(t => t.AtG && t.def.Name == "Plant_Tree")
				.OrderBy(t => GridMgr.Inst.Distance(t.Key, npcs[0].Key)).First();
			M.Spread.AddFireAtKey(tree.Key, 1);
			CommandMgr.Instance.AddSingleCMD("OutFire", tree.Key);
			Assert.True(Game.RunUntil(() => npcs.Any(n => n.JobEngine.CurJob is JobOutFire), 100));
			Assert.True(Game.RunUntil(() => M.Spread.GetSpreadPower(tree.Key, g_emSpreadKind.Fire) == 0, 400));
			// Put out before the tree burned down.
			Assert.NotEqual(g_emPlantState.FireDie, tree.PlantState);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WallsAroundAFloorMakeARoomThatFallsWithAWall()
		{
			Game.NewGame();
			int[] c = GridMgr.Inst.Key2P(M.BornCenter);
			int x0 = c[0] + 6, y0 = c[1] + 6;
			List<BuildingThing> walls = new List<BuildingThing>();
			// A 5×5 square: walls on its border, a 3×3 floor inside.
			for (int x = x0; x <= x0 + 4; x++)
			{
				for (int y = y0; y <= y0 + 4; y++)
				{
					int k = GridMgr.Inst.P2Key(x, y);
					// Copied before removing, since RemoveThing changes the cell's list. A null
					// list counts as empty, and NPCs stay.
					foreach (Thing t in M.Things.GetThingsAtGrid(k)?.ToList() ?? new List<Thing>())
					{
						if (t.ThingType != g_emThingType.Npc)
							ThingMgr.Instance.RemoveThing(t);
					}
					if (x == x0 || y == y0 || x == x0 + 4 || y == y0 + 4)
					{
						BuildingThing wall = ThingMgr.Instance.AddBuildingThing(k, "Building_Wall", M, "Item_Wood");
						walls.Add(wall);
					}
				}
			}
			// built at once, as the game's test map does with its buildings
			foreach (BuildingThing wall in walls)
				wall.BuildFinish();
			int inside = GridMgr.Inst.P2Key(x0 + 2, y0 + 2);
			AreaRoom room = AreaMgr.Instance.CheckArea(inside, "Room") as AreaRoom;
			Assert.NotNull(room);
			// the first room brings its help and the game waits for the player to close it
			Host.Frame();
			Assert.True(Wnd_TalkPanel.Instance.isShowing);
			// The game is paused while the help shows.
			Assert.False(MainManager.Instance.Runing);
			CloseHelp();
			Game.RunUntil(() => false, 10);
			Assert.True(MainManager.Instance.Runing);
			// The 9 inside cells plus the 12 side walls. The 4 corners are not counted.
			Assert.Equal(9 + 12, room.RoomSize);
			Assert.Equal(0, M.GetSunLight(inside));
			// one wall down and the room is gone
			ThingMgr.Instance.RemoveThing(walls[2]);
			Game.RunUntil(() => false, 10);
			Assert.Null(AreaMgr.Instance.CheckArea(inside, "Room"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheWarehouseCountsTheItemsAndTheResourcePanelShowsTheStored()
		{
			Game.NewGame();
			WorldWarehouse house = W.Warehouse;
			Game.RunUntil(() => false, 10);
			int rice = house.GetItemCount("Item_Rice");
			Assert.True(rice >= 60, "rice " + rice);
			M.DropItems("Item_Rice", null, 25, FreeKey(M.BornCenter, 10));
			Game.RunUntil(() => false, 10);
			Assert.Equal(rice + 25, house.GetItemCount("Item_Rice"));
			Assert.True(house.FoodCount > 0);
			// nothing is stored yet; a storage area marked as the player drags it, and the disciples haul into it
			Assert.Equal(0, Wnd_GameMain.Instance.UIInfo.m_resfull.m_n76.numChildren);
			// The ring of cells around a free cell, kept to walkable ground that is not water.
			List<int> keys = GridMgr.Inst.GetAroundGrid(FreeKey(M.BornCenter, 6), 1).Where(k => M.CheckGridWalkAble(k) && !M.Terrain.GetTerrain(k).IsWater).ToList();
			AreaBase storage = AreaMgr.Instance.CreateArea("Storage", keys[0], M);
			foreach (int k in keys)
				storage.AddGrid(k);
			Assert.True(Game.RunUntil(() => house.m_mapItemsAtGround.Values.Any(c => c[0] > 0), 1200));
			Game.RunUntil(() => false, 4);
			string screen = UITest.Dump();
			foreach (KeyValuePair<string, int[]> c in house.m_mapItemsAtGround.Where(c => c.Value[0] > 0))
				Assert.Contains(ThingMgr.Instance.GetDef(g_emThingType.Item, c.Key).ThingName + " " + c.Value[0], screen);
			// hauling moves items, it does not make or lose any
			Assert.Equal(rice + 25, house.GetItemCount("Item_Rice"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheSectIsFoundedFromTheSchoolWindowAndRisesInLevel()
		{
			Game.NewGame();
			SchoolMgr school = SchoolMgr.Instance;
			Assert.False(school.Created);
			Assert.Equal(0, school.UnLockLevel);
			// without a disciple there is nothing to found: the button is off
			Game.Click("Wnd_GameMain/MainMenu/School");
			CloseHelp();
			Assert.True(Wnd_School.Instance.isShowing);
			// The click fails while the create button is off.
			Assert.False(UITest.Click("Wnd_School/create"));
			Game.Click("Wnd_GameMain/MainMenu/School");
			Assert.False(Wnd_School.Instance.isShowing);
			// the first disciple (as the practice system counts one in), and the sect can be founded
			Npc npc = M.Things.GetPlayerActiveNpcs()[0];
			school.AddDiscipleCount(npc);
			CloseStories();
			Game.Click("Wnd_GameMain/MainMenu/School");
			Game.Click("Wnd_School/create");
			Game.Type("Wnd_Message/input/title", "青云");
			Assert.True(UITest.Click("Wnd_Message/n27"), UITest.Dump());
			Game.RunUntil(() => false, 4);
			Assert.True(school.Created);
			// StartsWith, because the name may carry more after the typed title.
			Assert.StartsWith("青云", school.Name);
			Assert.Equal(g_emSchoolLevel.Zhai, school.Level);
			Assert.Equal(4, school.UnLockLevel);
			// the founding is told as an event
			Assert.NotEmpty(Stories());
			Assert.Contains("门派又壮大了", UITest.Dump());
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TheComingWinterIsListedAsAMessageUntilWinterComes()
		{
			Game.NewGame();
			WeatherMapData weather = W.Weather;
			MessageMgr msgs = MessageMgr.Instance;
			System.Func<int> winterNotes = () => msgs.m_mapLevelMsg.Count(m => m._AttributID == 5);
			// the last days of autumn bring the notice, once, in the side list of the main window
			W.SetDay(weather.AutumnStart + 11, 23.9f, 5);
			Assert.Equal(1, winterNotes());
			int shown = Wnd_GameMain.Instance.UIInfo.m_msg.numItems;
			Assert.True(shown > 0);
			Assert.True(Game.RunUntil(() => W.DayCount > 5, 200));
			Assert.Equal(g_emSeason.Autumn, weather.GetSeason());
			// Still autumn after the day passes, and the notice is not added a second time.
			Assert.Equal(1, winterNotes());
			Assert.Equal(shown, Wnd_GameMain.Instance.UIInfo.m_msg.numItems);
			// winter itself takes it off the list
			W.SetDay(weather.WinterStart, 1f, 8);
			// Winter takes every such notice off the auto-removal list.
			Assert.Equal(0, msgs.m_mapMsgDatas[MessageMgr.Message_RemoveType.Auto].Values.Sum(l => l.Count(m => m._AttributID == 5)));
			Game.RunUntil(() => false, 4);
			Assert.True(Wnd_GameMain.Instance.UIInfo.m_msg.numItems < shown);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ALuaModStepsWithTheGame()
		{
			Game.NewGame();
			// a mod script registers with GameMain as the mods' Scripts files do
			LuaMgr.Instance.DoString("local m = GameMain:NewMod('TestMod') m.steps = 0 function m:OnStep(dt) self.steps = self.steps + 1 self.rice = world:GetItemCount('Item_Rice') end");
			Game.RunUntil(() => false, 10);
			object[] r = LuaMgr.Instance.Env.DoString("local m = GameMain:GetMod('TestMod') return m.steps, m.rice");
			// OnStep ran at least 5 times in the run, and read a rice count above zero.
			Assert.True(System.Convert.ToDouble(r[0]) >= 5);
			Assert.True(System.Convert.ToDouble(r[1]) > 0);
			Assert.Empty(Host.Exceptions);
		}
	}
}
