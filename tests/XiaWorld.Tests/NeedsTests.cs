/*
 * Checks, in a new game run frame by frame, how a disciple's needs for food, water, rest and fun
 * lead to the jobs he takes, and how those jobs change the needs and moods afterwards. The helpers
 * set a need through the needs API, count items, look up moods, set the day's time plan and record
 * the jobs a disciple takes while frames run. Each test calls Game.NewGame first, then checks the
 * recorded jobs, the need values, the moods or the map, and that Host.Exceptions stayed empty.
 */
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using UnityEngine;
using Xunit;

namespace XiaWorld.Tests
{
	// The disciples' own needs: the behaviours Npc.InitBehaviour gives them pick the job, JobMgr makes it, its toils run.
	public class NeedsTests
	{
		/// <summary>
		/// The first of the player's active NPCs; NewGameTests checks that a new game has at least
		/// three, so index 0 exists.
		/// </summary>
		private static Npc Disciple()
		{
			return World.Instance.map.Things.GetPlayerActiveNpcs()[0];
		}

		// Sets a need to a value through the needs' own API, as eating and working change it.
		private static void SetNeed(Npc npc, g_emNeedType type, float value)
		{
			// Adds the difference between the wanted value and the current one, so the need lands
			// on value. Example: at 60 with 15 wanted it adds -45. The tests check moods such as
			// Hungry2 right after this call.
			npc.Needs.AddNeedValue(type, value - npc.Needs.GetNeedValue(type));
		}

		private static int ItemCount(string def)
		{
			// Sums the stack Count of each valid item of that def; invalid things are skipped, so
			// destroyed or eaten stacks lower the total.
			return ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.IsValid && t.def.Name == def).Sum(t => ((ItemThing)t).Count);
		}

		private static bool HasMood(Npc npc, string name)
		{
			// MoodList maps a key to a list of moods; true if any list holds a mood whose def has
			// this name, e.g. Hungry2 under the Hungry key.
			return npc.PropertyMgr.MoodData.MoodList.Values.Any(l => l.Any(m => m.def.Name == name));
		}

		// The whole day planned one way, as the schedule window sets it hour by hour.
		private static void PlanDay(g_emTimePlanning plan)
		{
			// Sets each of the hours 0 to 23, so whatever hour the game is in, it has this plan.
			for (int h = 0; h < 24; h++)
				SchoolMgr.Instance.SetPlan(h, plan);
		}

		// Runs frames and notes every job the disciple takes, in order.
		private static List<string> Watch(Npc npc, System.Func<bool> done, int max, out bool ok)
		{
			List<string> jobs = new List<string>();
			ok = Game.RunUntil(() =>
			{
				// Null while he has no job; such frames add nothing.
				string name = npc.JobEngine.CurJob == null ? null : npc.JobEngine.CurJob.GetType().Name;
				// A name is added only when it differs from the last one recorded. A job held for
				// many frames appears once, but the same type taken again after another job
				// appears again, e.g. JobFree, JobEatFood, JobFree.
				if (name != null && (jobs.Count == 0 || jobs[jobs.Count - 1] != name))
					jobs.Add(name);
				// done decides when the run stops; with () => false the watch runs all max frames
				// and ok comes back false.
				return done();
			}, max);
			return jobs;
		}

		[Fact]
		public void HungryDiscipleFetchesRiceAndEatsIt()
		{
			Game.NewGame();
			Npc npc = Disciple();
			// Rice on the map before, so a drop afterwards shows some was eaten.
			int rice = ItemCount("Item_Rice");
			// 15 is low enough to give the Hungry2 mood, as the next assert checks.
			SetNeed(npc, g_emNeedType.Food, 15f);
			Assert.True(HasMood(npc, "Hungry2"));
			List<string> jobs = Watch(npc, () => npc.Needs.GetNeedLevel(g_emNeedType.Food) == 1, 600, out bool fed);
			Assert.True(fed, string.Join(",", jobs));
			Assert.Contains("JobEatFood", jobs);
			Assert.True(ItemCount("Item_Rice") < rice);
			// Passes when the Hungry key is absent or its list is empty.
			Assert.False(npc.PropertyMgr.MoodData.MoodList.TryGetValue("Hungry", out var hungry) && hungry.Count > 0);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void WithNoFoodAHungryDiscipleStaysHungryAndOnlyStarvingEatsEarth()
		{
			Game.NewGame();
			Npc npc = Disciple();
			// ToList takes a snapshot first, so destroying things does not alter the sequence
			// being enumerated.
			foreach (Thing t in ThingMgr.Instance.GetThingList(g_emThingType.Item).Where(t => t.def.Name == "Item_Rice").ToList())
				t.Destroy();
			SetNeed(npc, g_emNeedType.Food, 15f);
			// Single: exactly one mood is under Hungry. It is kept so a later check can show the
			// same object is still there, not a new one.
			NpcMoodMgr.NpcMood hungry = npc.PropertyMgr.MoodData.MoodList["Hungry"].Single();
			// the hunger mood lasts while he is hungry (past a tenth of a day), and his info window lists it
			float t0 = World.Instance.TolSecond;
			List<string> jobs = Watch(npc, () => false, 150, out _);
			// More than 60 game seconds passed, a tenth of the 600 seconds NpcTests counts to a
			// day.
			Assert.True(World.Instance.TolSecond - t0 > 60f);
			Assert.DoesNotContain("JobEatFood", jobs);
			// The same object: the mood was kept all along, not removed and added again.
			Assert.Same(hungry, npc.PropertyMgr.MoodData.MoodList["Hungry"].Single());
			Wnd_NpcInfo.Instance.ShowOrUpdate(npc, 1);
			Assert.Contains("\"饥饿 -10\"", UITest.Dump());
			// At 0 the Hungry entry becomes a harsher mood with a lower value, shown as -20
			// against -10 before.
			SetNeed(npc, g_emNeedType.Food, 0f);
			NpcMoodMgr.NpcMood starving = npc.PropertyMgr.MoodData.MoodList["Hungry"].Single();
			Assert.True(starving.def.Value < hungry.def.Value);
			Wnd_NpcInfo.Instance.ShowOrUpdate(npc, 1);
			Assert.Contains("\"非常饥饿 -20\"", UITest.Dump());
			// eating earth the first time shows its help and pauses the game until the player closes it
			Assert.True(Game.RunUntil(() => Wnd_TalkPanel.Instance.isShowing, 20));
			// Runing false: the game stays paused while the help panel shows.
			Assert.False(MainManager.Instance.Runing);
			// Clicks the panel text on each frame it is shown, until the game runs again.
			Assert.True(Game.RunUntil(() =>
			{
				if (Wnd_TalkPanel.Instance.isShowing)
					Game.Click("Wnd_TalkPanel/Txt");
				return MainManager.Instance.Runing;
			}, 20));
			jobs = Watch(npc, () => npc.Needs.GetNeedValue(g_emNeedType.Food) > 5f, 100, out bool ate);
			Assert.True(ate, string.Join(",", jobs));
			// JobEatFood is the only job recorded, so no other job came before the eating.
			Assert.Equal(new[] { "JobEatFood" }, jobs);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ThirstyDiscipleFarFromWaterWaitsAndParchedDrinksWhereHeIs()
		{
			Game.NewGame();
			Npc npc = Disciple();
			SetNeed(npc, g_emNeedType.Water, 15f);
			Assert.True(HasMood(npc, "Thirsty2"));
			// 40 frames at water 15 with no drinking job: at this level he does not go for water.
			List<string> jobs = Watch(npc, () => false, 40, out _);
			Assert.DoesNotContain("JobDrinkWater", jobs);
			SetNeed(npc, g_emNeedType.Water, 0f);
			jobs = Watch(npc, () => npc.Needs.GetNeedValue(g_emNeedType.Water) > 20f, 200, out bool drank);
			Assert.True(drank, string.Join(",", jobs));
			// Once at 0, drinking is the first job he takes.
			Assert.Equal("JobDrinkWater", jobs[0]);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void ExhaustedDiscipleDropsAsleepAtOnceAndRecovers()
		{
			Game.NewGame();
			Npc npc = Disciple();
			// Waits for a first job, so the next check compares against a real job.
			Assert.True(Game.RunUntil(() => npc.JobEngine.CurJob != null, 20));
			Assert.NotEqual("JobTakeRest", npc.JobEngine.CurJob.GetType().Name);
			SetNeed(npc, g_emNeedType.Rest, 0f);
			// One half-second frame must be enough to switch, without waiting for the current job
			// to end.
			Host.Frame(0.5f);
			Assert.Equal("JobTakeRest", npc.JobEngine.CurJob.GetType().Name);
			Assert.True(Game.RunUntil(() => npc.IsSleeping, 20));
			// The key where he fell asleep; the same key once rested shows he slept there and did
			// not move.
			int key = npc.Key;
			Assert.True(Game.RunUntil(() => npc.Needs.GetNeedValue(g_emNeedType.Rest) >= 20f, 1200));
			Assert.Equal(key, npc.Key);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void TiredDiscipleWaitsForSleepTimeAndSleepsInABed()
		{
			Game.NewGame();
			Npc npc = Disciple();
			PlanDay(g_emTimePlanning.Practice);
			SetNeed(npc, g_emNeedType.Rest, 25f);
			List<string> jobs = Watch(npc, () => false, 40, out _);
			Assert.DoesNotContain("JobTakeRest", jobs);
			// A bed at the grid key 5 past the disciple's; BuildFinish(false) completes it at
			// once.
			BuildingThing bed = ThingMgr.Instance.AddBuildingThing(npc.Key + 5, "Building_Bed", npc.map);
			bed.BuildFinish(false);
			// Sleep hours are set only after the practice-only watch, so he rests because of the
			// plan, in the bed.
			PlanDay(g_emTimePlanning.Sleep);
			Assert.True(Game.RunUntil(() => npc.IsSleeping, 200));
			Assert.Same(bed, npc.InBuilding);
			Assert.True(Game.RunUntil(() => npc.Needs.GetNeedValue(g_emNeedType.Rest) >= 30f, 1200));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void BoredDiscipleLooksAtTheSkyForFun()
		{
			Game.NewGame();
			Npc npc = Disciple();
			SetNeed(npc, g_emNeedType.Fun, 10f);
			List<string> jobs = Watch(npc, () => npc.Needs.GetNeedLevel(g_emNeedType.Fun) == 1, 600, out bool fun);
			Assert.True(fun, string.Join(",", jobs));
			Assert.Contains("JobLookAtSky", jobs);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DiscipleWithNothingToDoWanders()
		{
			Game.NewGame();
			Npc npc = Disciple();
			// With practice banned and the current job interrupted, the test expects wandering to
			// be all that is left.
			npc.JobEngine.ChangeBehaviourBan(g_emBehaviourWorkKind.Xiulian, true);
			npc.JobEngine.InterruptJob();
			int key = npc.Key;
			List<string> jobs = Watch(npc, () => npc.Key != key, 100, out bool moved);
			Assert.True(moved, string.Join(",", jobs));
			// Distinct leaves one name: every job recorded was JobFree.
			Assert.Equal(new[] { "JobFree" }, jobs.Distinct());
			Assert.Empty(Host.Exceptions);
		}

		// The workers of a new game, left with no orders, stroll about when they have nothing to do (JobFree): where a stroll
		// ends lies on every side of where it began about alike, so they don't drift off together one way.
		[Fact]
		public void IdleWorkersStrollToEverySideAlike()
		{
			Game.NewGame();
			// strolls ended to the left, right, below and above where they began
			int[] sides = new int[4];
			// Per worker, the stroll job object and the key where it began; a stroll counts as
			// ended once CurJob is no longer that object.
			Dictionary<Npc, KeyValuePair<JobBase, int>> strolls = new Dictionary<Npc, KeyValuePair<JobBase, int>>();
			Assert.True(Game.RunClosingTalks(() =>
			{
				foreach (Npc n in Game.Workers())
				{
					KeyValuePair<JobBase, int> s;
					if (strolls.TryGetValue(n, out s) && s.Key != n.JobEngine.CurJob)
					{
						// Trace: start (10,5), end (8,5): 8 < 10 adds 1 to sides[0]; y is equal,
						// so sides[3] gets 0. Index 0 is left, 1 right, 2 below, 3 above.
						int[] a = GridMgr.Inst.Key2P(s.Value), b = GridMgr.Inst.Key2P(n.Key);
						sides[b[0] < a[0] ? 0 : 1] += b[0] == a[0] ? 0 : 1;
						sides[b[1] < a[1] ? 2 : 3] += b[1] == a[1] ? 0 : 1;
						strolls.Remove(n);
					}
					// A new stroll is recorded only after the previous one was counted and
					// removed, so each JobFree counts once.
					if (n.JobEngine.CurJob is JobFree && !strolls.ContainsKey(n))
						strolls[n] = new KeyValuePair<JobBase, int>(n.JobEngine.CurJob, n.Key);
				}
				// Stops once 300 strolls have moved vertically, or the run fails after 6000
				// frames.
				return sides[2] + sides[3] >= 300;
			}, 6000));
			// Each side must take 40% to 60% of the moves on its axis; e.g. 320 horizontal moves
			// need 128 to 192 to the left.
			Assert.InRange(sides[0], (sides[0] + sides[1]) * 0.4f, (sides[0] + sides[1]) * 0.6f);
			Assert.InRange(sides[2], (sides[2] + sides[3]) * 0.4f, (sides[2] + sides[3]) * 0.6f);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void InnerDiscipleWithNothingToDoAtNightStaysAboutWhereHeIs()
		{
			Game.NewGame();
			Npc npc = Game.MakeDisciple(0);
			// his practice ends with the time plan's sleep hours; not tired, he has nothing to do and is nudged now and then
			Assert.True(Game.RunClosingTalks(() => SchoolMgr.Instance.GetTimePlanning() == g_emTimePlanning.Sleep && npc.JobEngine.CurJob == null, 1000));
			int key = npc.Key;
			List<string> jobs = Watch(npc, () => SchoolMgr.Instance.GetTimePlanning() != g_emTimePlanning.Sleep, 1000, out bool morning);
			Assert.True(morning);
			Assert.Contains("JobGoToWalkable", jobs);
			// Squared distance at most 100, so he stayed within 10 cells of where the night began.
			Assert.True(GridMgr.Inst.sqrDistance(key, npc.Key) <= 100, "moved " + GridMgr.Inst.sqrDistance(key, npc.Key));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DiscipleInPracticeTimePractisesWithoutBreak()
		{
			Game.NewGame();
			Npc npc = Disciple();
			PlanDay(g_emTimePlanning.Practice);
			Assert.True(Game.RunUntil(() => npc.JobEngine.IsInJob("JobBasePractice"), 200));
			JobBase job = npc.JobEngine.CurJob;
			float exp = npc.PropertyMgr.Practice.TreeExp;
			// 40 frames of half a second; the same job object afterwards shows no break, and
			// rising TreeExp shows the practice counts.
			for (int i = 0; i < 40; i++)
				Host.Frame(0.5f);
			Assert.Same(job, npc.JobEngine.CurJob);
			Assert.True(npc.PropertyMgr.Practice.TreeExp > exp);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DiscipleFetchesAndEquipsTheSwordHeIsGiven()
		{
			Game.NewGame();
			Npc npc = Disciple();
			// The sword lies at the grid key 3 past the disciple, so he must walk to it before
			// equipping it.
			ItemThing sword = ThingMgr.Instance.AddItemThing(npc.Key + 3, "Item_WoodSword", npc.map);
			npc.AddCommand("EquipItem", sword);
			List<string> jobs = Watch(npc, () => npc.GetEquip(g_emEquipType.Weapon) == sword, 200, out bool equipped);
			Assert.True(equipped, string.Join(",", jobs));
			Assert.Contains("JobEquipItem", jobs);
			Assert.False(sword.AtG);
			// The command is gone once the job is done.
			Assert.Null(npc.CheckCommandSingle("EquipItem"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void DiscipleFetchesAndEatsTheMealHeIsGiven()
		{
			Game.NewGame();
			Npc npc = Disciple();
			// Starting at 50 and ending between 85 and 90 means the meal gives about 35 to 40.
			SetNeed(npc, g_emNeedType.Food, 50f);
			ItemThing meal = ThingMgr.Instance.AddItemThing(npc.Key + 3, "Item_HomeFood", npc.map);
			npc.AddCommand("EatItem", meal);
			List<string> jobs = Watch(npc, () => !meal.IsValid, 200, out bool eaten);
			Assert.True(eaten, string.Join(",", jobs));
			Assert.Contains("JobEatItem", jobs);
			Assert.InRange(npc.Needs.GetNeedValue(g_emNeedType.Food), 85f, 90f);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void OverfedDiscipleFeelsBloatedForHalfADay()
		{
			Game.NewGame();
			Npc npc = Disciple();
			// 130 is more than a full need; eating on top of it gives Hungry4.
			SetNeed(npc, g_emNeedType.Food, 130f);
			ItemThing meal = ThingMgr.Instance.AddItemThing(npc.Key + 3, "Item_HomeFood", npc.map);
			npc.AddCommand("EatItem", meal);
			Assert.True(Game.RunUntil(() => !meal.IsValid, 200));
			Assert.Equal("Hungry4", npc.PropertyMgr.MoodData.MoodList["Hungry"].Single().def.Name);
			// Still there after 560 frames, gone within the next 100.
			Assert.False(Game.RunUntil(() => !HasMood(npc, "Hungry4"), 560));
			Assert.True(Game.RunUntil(() => !HasMood(npc, "Hungry4"), 100));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void HungryAndTiredDiscipleEatsBeforeHeSleeps()
		{
			Game.NewGame();
			Npc npc = Disciple();
			SetNeed(npc, g_emNeedType.Rest, 15f);
			SetNeed(npc, g_emNeedType.Food, 15f);
			List<string> jobs = Watch(npc, () => npc.IsSleeping, 600, out bool slept);
			Assert.True(slept, string.Join(",", jobs));
			Assert.True(npc.Needs.GetNeedLevel(g_emNeedType.Food) == 1);
			// IndexOf gives -1 for a missing job, so this passes only when eating was seen and
			// came before the first rest job.
			Assert.True(jobs.IndexOf("JobEatFood") >= 0 && jobs.IndexOf("JobEatFood") < jobs.IndexOf("JobTakeRest"), string.Join(",", jobs));
			Assert.Empty(Host.Exceptions);
		}
	}
}
