/*
 * Holds one saved game world: its map, warehouse, weather, calendar, flags and the shared random
 * source. Only members marked [JsonProperty] are saved. Both constructors and LoadInit register
 * the object as the static Instance. A new game runs MakeMap, then Start, then PlayerReady, whose
 * BeginEvent coroutine leads into ShowTeacher. A loaded game runs LoadInit and then LoadStart.
 * Once IsStart is set, Step advances time, where one day is 600 seconds of DaySecond, and ticks
 * the map, weather and warehouse. All random helpers assert that SetRandomSeed has run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;

namespace XiaWorld;

[XLua.LuaCallCSharp(XLua.GenFlag.No)]
[JsonObject(MemberSerialization.OptIn)]
public class World
{
	[JsonProperty]
	public Map map;

	[JsonProperty]
	public bool HasTeacher;

	private int FengshuiEnable;

	[JsonProperty]
	public Vector2 OurPlace = new Vector2(1263f, 792f);

	[JsonProperty]
	public int SaveID;

	[JsonProperty]
	public string UserID;

	[JsonProperty]
	public WorldWarehouse Warehouse;

	[JsonProperty]
	public g_emGameMode GameMode;

	[JsonProperty]
	public int ChallengeIndex;

	[JsonProperty]
	public bool NewBee;

	[JsonProperty]
	public bool RealMode;

	[JsonProperty]
	public bool LingView;

	[JsonProperty]
	public List<int> ReincarnateSee = new List<int>();

	[JsonProperty]
	public Dictionary<string, float> FuSaves = new Dictionary<string, float>();

	private static bool m_bRandomInited;

	/// <summary>
	/// Total elapsed game seconds, kept as a double and saved under the name "TolSecond". Step adds
	/// to it only in chunks of at least 0.1 seconds, taken from TolSecondTemp.
	/// </summary>
	[JsonProperty("TolSecond")]
	public double TolSecondD;

	/// <summary>
	/// Buffers frame deltas until they reach 0.1. It is saved, so a partly filled buffer is not
	/// lost across a save.
	/// </summary>
	[JsonProperty]
	private float TolSecondTemp;

	/// <summary>
	/// Countdown in seconds. When Step takes it to zero or below, it is clamped to 0 and NewBorn
	/// starts once.
	/// </summary>
	[JsonProperty]
	public float Newborn;

	/// <summary>
	/// DayCount at which the rare roll in Step last passed. This limits that roll to at most one
	/// success per day.
	/// </summary>
	private int XianHe;

	public string GameEventDriver = "NormalFate";

	private ChallengeHelper CHelper;

	/// <summary>
	/// Target TolSecond used by the WaitUntil lambdas in BeginEvent and ShowTeacher. Both
	/// coroutines write this same field.
	/// </summary>
	private float saves;

	private List<g_emBehaviourWorkKind> DisbaleFix = new List<g_emBehaviourWorkKind>
	{
		g_emBehaviourWorkKind.Build,
		g_emBehaviourWorkKind.Cutoff
	};

	/// <summary>
	/// Indexed by GameWatch.Instance.SizeLevel in MakeMap(int), so SizeLevel must be 0, 1 or 2.
	/// </summary>
	private string[] Biomes = new string[3] { "128Biome", "128Biome", "192Biome" };

	/// <summary>
	/// Half-cell offset. It is added before turning a position into a key, and subtracted when
	/// turning grid coordinates back into a position.
	/// </summary>
	private Vector3 P05 = new Vector3(0.5f, 0.5f, 0f);

	public static World Instance { get; private set; }

	public static World Inst => Instance;

	[JsonProperty]
	public WeatherMapData Weather { get; private set; }

	public bool Fengshui => Warehouse.GetBuildingCount("FengShui") > 0;

	/// <summary>
	/// Seconds since the start of the year. For example, YearDayCount 3 and DaySecond 300 give
	/// 3*600+300 = 2100.
	/// </summary>
	public float YearSecond => YearDayCount * 600f + DaySecond;

	[JsonProperty]
	public int FrameCount { get; private set; }

	/// <summary>
	/// Maps the 600-second day onto 24 hours. For example, DaySecond 150 gives 150/600*24 = 6.
	/// </summary>
	public float DayHour => DaySecond / 600f * 24f;

	[JsonProperty]
	public int DayCount { get; private set; }

	[JsonProperty]
	public int YearDayCount { get; set; }

	[JsonProperty]
	public float DaySecond { get; private set; }

	[JsonProperty]
	public bool KongMing { get; set; }

	[JsonProperty]
	public int YearCount { get; set; }

	[JsonProperty]
	public Dictionary<int, int> WorldFlags { get; private set; }

	[JsonIgnore]
	public float TolSecond => (float)TolSecondD;

	public bool IsStart { get; private set; }

	/// <summary>
	/// Static, so it is shared by every World object. SetRandomSeed overwrites it.
	/// </summary>
	[JsonProperty]
	public static int Seed = 0;

	/// <summary>
	/// Call after deserialization, so the instance is registered and the random source is reseeded
	/// from the stored Seed.
	/// </summary>
	public void LoadInit()
	{
		Instance = this;
		SetRandomSeed(Seed);
	}

	public bool IsRealMode => RealMode && GameMode == g_emGameMode.HardCore;

	public World()
	{
		Instance = this;
		Warehouse = new WorldWarehouse(this);
		Weather = new WeatherMapData();
	}

	/// <summary>
	/// Copies the saved members from w. It then points the warehouse's owner at this new instance,
	/// because otherwise it would still refer to w.
	/// </summary>
	public World(World w)
	{
		Instance = this;
		SetRandomSeed(Seed);
		GameUlt.CopyJsonProperty(typeof(World), w, this);
		Warehouse.World = this;
	}

	/// <summary>
	/// A missing key counts as 0. For example, an absent key plus 3 stores 3, and a later call plus
	/// 2 stores 5.
	/// </summary>
	public void AddFlag(int key, int v)
	{
		if (WorldFlags == null)
		{
			WorldFlags = new Dictionary<int, int>();
		}
		int value = 0;
		WorldFlags.TryGetValue(key, out value);
		WorldFlags[key] = value + v;
	}

	public void AddFlag(g_emWorldFlag key, int v)
	{
		AddFlag((int)key, v);
	}

	public void SetFlag(g_emWorldFlag key, int v)
	{
		SetFlag((int)key, v);
	}

	/// <summary>
	/// Overwrites the value instead of adding to it.
	/// </summary>
	public void SetFlag(int key, int v)
	{
		if (WorldFlags == null)
		{
			WorldFlags = new Dictionary<int, int>();
		}
		WorldFlags[key] = v;
	}

	/// <summary>
	/// Night covers hours 0–5 and 19–24. For example, DaySecond 500 is hour 20, which counts as
	/// night.
	/// </summary>
	public bool IsNight()
	{
		if (DayHour <= 5f)
		{
			return true;
		}
		return DayHour >= 19f;
	}

	/// <summary>
	/// Returns 0 for an unknown key without inserting it.
	/// </summary>
	public int GetFlag(int key)
	{
		if (WorldFlags == null)
		{
			WorldFlags = new Dictionary<int, int>();
		}
		int value = 0;
		WorldFlags.TryGetValue(key, out value);
		return value;
	}

	public int GetFlag(g_emWorldFlag key)
	{
		return GetFlag((int)key);
	}

	/// <summary>
	/// Makes the Ling tilemap visible only on the first call. LoadStart repeats this for saves
	/// where LingView is already true.
	/// </summary>
	public void OpenLingView()
	{
		if (!LingView)
		{
			LingView = true;
			MapRender.Instance.GetTilemap(g_emTileMapType.Ling).IsVisible = true;
		}
	}

	public void OpenFengshui()
	{
		FengshuiEnable++;
	}

	public void CloseFengshui()
	{
		FengshuiEnable--;
	}

	public void AddReincarnateSee(int id)
	{
		if (!ReincarnateSee.Contains(id))
		{
			ReincarnateSee.Add(id);
		}
	}

	public bool CheckReincarnateSee(int id)
	{
		return ReincarnateSee.Contains(id);
	}

	public float GetFuValue(string name)
	{
		float value = 0f;
		FuSaves.TryGetValue(name, out value);
		return value;
	}

	/// <summary>
	/// Keeps the largest value ever saved per name. For example, saving 5 and then 3 leaves 5.
	/// </summary>
	public void SaveFuValue(string name, float v)
	{
		if (!FuSaves.ContainsKey(name))
		{
			FuSaves.Add(name, v);
		}
		else if (v > FuSaves[name])
		{
			FuSaves[name] = v;
		}
	}

	/// <summary>
	/// Rebuilds any collections that deserialization left null before anything uses them. The map
	/// must finish AfterLoad before the weather is initialised from it. ChangeDay then raises
	/// DayChange before IsStart lets Step run. The teacher appears only on day 0 or 1 of a Normal
	/// or HardCore game that has not had one yet.
	/// </summary>
	public void LoadStart()
	{
		if (WorldFlags == null)
		{
			WorldFlags = new Dictionary<int, int>();
		}
		if (ReincarnateSee == null)
		{
			ReincarnateSee = new List<int>();
		}
		if (FuSaves == null)
		{
			FuSaves = new Dictionary<string, float>();
		}
		map.AfterLoad();
		Weather.LoadInit(map);
		ChangeDay();
		IsStart = true;
		if (LingView)
		{
			MapRender.Instance.GetTilemap(g_emTileMapType.Ling).IsVisible = true;
		}
		if (GameMode == g_emGameMode.Challenge)
		{
			CHelper = new ChallengeHelper(ChallengeIndex);
			CHelper.Enter();
		}
		if (!HasTeacher && GameMode == g_emGameMode.Normal && DayCount <= 1)
		{
			GameWatch.Instance.StartCoroutine(ShowTeacher());
		}
		if (!HasTeacher && GameMode == g_emGameMode.HardCore && DayCount <= 1)
		{
			GameWatch.Instance.StartCoroutine(ShowTeacher());
		}
		GameFix();
	}

	private void GameFix()
	{
		if (GameWatch.Instance.LoadVersion > 0f && GameWatch.Instance.LoadVersion <= 0.9462)
		{
			GlobleDataMgr.Instance.CleanFood();
		}
		if (GameWatch.Instance.LoadVersion > 0f && GameWatch.Instance.LoadVersion <= 0.94903)
		{
			GameWatch.Instance.Achievement.FixSteamAchievment();
		}
	}

	/// <summary>
	/// New-game counterpart of LoadStart. By default it starts on year day 80 at hour 8.
	/// </summary>
	public void Start(int daycount = 80, float h = 8f)
	{
		Weather.Init(map);
		SetDay(daycount, h);
		IsStart = true;
	}

	public void MakeMap(Map m)
	{
		map = m;
		map.World = this;
		map.AfterInit();
	}

	/// <summary>
	/// Iterates over a copy of the player NPC list, so changes made to the list inside the loop
	/// cannot break the enumeration.
	/// </summary>
	public void PlayerReady()
	{
		GameWatch.Instance.TrueQuit = false;
		foreach (Npc playerActiveNpc in new List<Npc>(map.Things.GetPlayerActiveNpcs()))
		{
			if (playerActiveNpc.IsLead)
			{
				NpcMgr.Instance.AddNpcHotPoint(playerActiveNpc.ID, 25);
			}
			playerActiveNpc.AddModifier("Character_Initialization", 1f, false);
			playerActiveNpc.AddMood("BaseExpect1");
			if (playerActiveNpc.Reaincarnate > 0)
			{
				AddReincarnateSee(playerActiveNpc.Reaincarnate);
			}
			foreach (NpcExperienceDef item in playerActiveNpc.PropertyMgr.ExperienceList)
			{
				NpcExperienceMgr.DoExperience(playerActiveNpc, item);
			}
		}
		List<string> list = new List<string> { "Gong_1_Shui", "Gong_8_Jin", "Gong_9_Mu", "Gong_10_Huo", "Gong_11_Tu" };
		// If no gong is unlocked yet, one of the five listed is chosen at random.
		if (SchoolMgr.Instance.GongList.Count == 0)
		{
			SchoolMgr.Instance.UnLockGong(list[RandomRange(0, list.Count)]);
		}
		if (GameMode == g_emGameMode.Build)
		{
			// One item is shared by the five puppets and is removed from the world after they are
			// created.
			ItemThing itemThing = ItemRandomMachine.RandomItem("Item_StarEssence", null, 0, 12);
			for (int i = 0; i < 5; i++)
			{
				Npc npc = ThingMgr.Instance.AddPuppet(12, map.RandomBronGrid(), itemThing);
				npc.PropertyMgr.ModifierProperty("MoveSpeed", 50f);
				npc.SetName(TFMgr.Get("太虚傀儡"));
			}
			ThingMgr.Instance.RemoveThing(itemThing);
			SchoolMgr.Instance.CreateSchool();
		}
		GameWatch.Instance.StartMonoCoroutine(BeginEvent());
	}

	/// <summary>
	/// Time.timeScale is set to 0.01 while the intro text is shown, and MainManager.Play runs
	/// afterwards. Build mode stops after the camera moves. The checks for a null Instance stop the
	/// rest once Destroy has cleared the world during a wait.
	/// </summary>
	private IEnumerator BeginEvent()
	{
		Wnd_GameMain.Instance.Show();
		Wnd_GameMain.Instance.Hide();
		Time.timeScale = 0.01f;
		GameWatch.Instance.PlayBGM("bgm_open");
		if (GameWatch.Instance.Mode == g_emGameMode.Build)
		{
			yield return Wnd_GameStartDesc.ShowWait(TFMgr.Get("太虚幻境\n假作真时真亦假，无为有时有还无。\n太上有道虚作实，心中无疑幻成真。"), 1.4f);
		}
		else
		{
			yield return Wnd_GameStartDesc.ShowWait(TFMgr.Get("数日逃亡之后……"), 1.4f);
		}
		GlobleDataMgr.Instance.NewCount++;
		MainManager.Instance.Play(1f);
		MapCamera.Instance.OpenCameras();
		Wnd_GameMain.Instance.Show();
		MapCamera.Instance.LookKey(map.RandomBronGrid());
		if (GameWatch.Instance.Mode == g_emGameMode.Build)
		{
			yield break;
		}
		yield return new WaitForSeconds(3f);
		if (!(Instance == null))
		{
			Wnd_SelectGongs2.Instance.Select(null, null, SchoolMgr.Instance.GongList[0]);
			MainManager.Instance.NeedSave();
			yield return ShowTeacher();
			// Waits 60 seconds of TolSecond. The rainstorm starts only while GlobleDataMgr's
			// NewCount is 1.
			saves = TolSecond + 60f;
			yield return new WaitUntil(() => TolSecond >= saves);
			if (!(Instance == null) && GlobleDataMgr.Instance.NewCount == 1 && !(Instance == null))
			{
				Weather.BeginWeather("Rainstorm_Long");
			}
		}
	}

	/// <summary>
	/// Waits are measured against TolSecond, which advances only in Step, so a stopped simulation
	/// also pauses this coroutine. It spawns the NPC on a born-space cell that holds no item, and
	/// falls back to RandomBronGrid when none is free. It clears high plants and mines within
	/// radius 4 of that NPC. HasTeacher is then set, which stops LoadStart from starting this
	/// again.
	/// </summary>
	public IEnumerator ShowTeacher()
	{
		if (Instance == null)
		{
			yield break;
		}
		saves = TolSecond + 5f;
		yield return new WaitUntil(() => TolSecond >= saves);
		if (Instance == null)
		{
			yield break;
		}
		GameEventMgr.Instance.TriggerEvent(10024);
		saves = TolSecond + 0.1f;
		yield return new WaitUntil(() => TolSecond >= saves);
		Npc npc = NpcRandomMechine.MakeReincarnateNpc(10000);
		ThingMgr.Instance.EquptNpc(npc, 10, g_emNpcRichLable.Richest);
		List<int> keys = new List<int>();
		foreach (int item2 in map.BornSpace)
		{
			if (map.Things.GetThingAtGrid(item2, g_emThingType.Item) == null)
			{
				keys.Add(item2);
			}
		}
		ItemThing itemThing = npc.Equip.GetEquip(g_emEquipType.AtkFabao);
		if (itemThing != null)
		{
			FightMgr.Instance.FabaoMgr.CreateFaBao(itemThing, npc, 0, g_emFaBaoMode.Practice);
		}
		NpcMgr.Instance.AddNpc(npc, (keys.Count > 0) ? keys[RandomRange(0, keys.Count)] : map.RandomBronGrid(), Instance.map, g_emFightCamp.Friend);
		npc.AddModifier("SysTeacherModifier");
		npc.Needs.AddNeedValue(g_emNeedType.Practice, 9999f);
		npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 1f, "Jumpoffjian", TFMgr.Get("落地")));
		MapCamera.Instance.LookKey(npc.Key);
		MapCamera.Instance.LockAtThing(npc);
		GridMgr.Inst.DoAroundKey(npc.Key, 4, delegate(int i, int node)
		{
			PlantThing plantThing = map.Things.GetThingAtGrid(node, g_emThingType.Plant) as PlantThing;
			if (plantThing != null && (plantThing.def.Plant.Kind == g_emPlantKind.HighPlant || plantThing.def.Plant.Kind == g_emPlantKind.Mine))
			{
				// High plants have their view finished and are removed with CutRemove. Mines are
				// removed through ThingMgr instead.
				if (plantThing.def.Plant.Kind == g_emPlantKind.HighPlant && plantThing.View != null)
				{
					plantThing.View.CutEnd();
				}
				plantThing.DoHarvest();
				plantThing.DoDrop();
				if (plantThing.def.Plant.Kind == g_emPlantKind.HighPlant)
				{
					plantThing.CutRemove();
				}
				else
				{
					ThingMgr.Instance.RemoveThing(plantThing);
				}
			}
			return true;
		});
		EffectPool.Instance.GetEffect(100003, npc.Pos, 10f);
		npc.SetSpecialFlag(g_emNpcSpecailFlag.TeachFlag, 1);
		HasTeacher = true;
		yield return new WaitForSeconds(1f);
		yield return Wnd_TalkPanel.ShowTalk(TFMgr.Get("神秘修行者"), UILogicMgr.Instance.GetTeacherData(10003));
		yield return new WaitForSeconds(2f);
		MapCamera.Instance.LockAtThing(null);
	}

	private IEnumerator Long()
	{
		yield return new WaitForSeconds(20f);
		if (GlobleDataMgr.Instance.NewCount == 1 && !(Instance == null))
		{
			Weather.BeginWeather("Rainstorm_Long");
		}
	}

	public IEnumerator MakeMap(int size)
	{
		MapMaker mapmake = new MapMaker();
		map = new Map(size);
		map.Seed = GameWatch.Instance.Seed;
		yield return mapmake.Make(Biomes[GameWatch.Instance.SizeLevel], size, size, this, map);
		mapmake.Destroy();
		map.AfterInit();
		mapmake = null;
	}

	/// <summary>
	/// Sets m_bRandomInited, which every Random helper asserts.
	/// </summary>
	public static void SetRandomSeed(int seed)
	{
		Seed = seed;
		KMathUtl.SetRandomSeed(seed);
		m_bRandomInited = true;
	}

	public static float RandomRange(float a, float b)
	{
		GException.G_Assert(m_bRandomInited);
		float result = KMathUtl.Random(a, b);
		return result;
	}

	public static int RandomRange(int a, int b)
	{
		GException.G_Assert(m_bRandomInited);
		int result = KMathUtl.Random(a, b);
		return result;
	}

	public static bool RandomRate(float a)
	{
		GException.G_Assert(m_bRandomInited);
		return RandomRange(0f, 1f) <= a;
	}

	/// <summary>
	/// Redraws until the rounded-up value lies in [min, max]. For example, a draw of 4.2 becomes 5,
	/// and if max is 4 it is drawn again.
	/// </summary>
	public static int RandomNumberInNormalDistributionInt(float a, float b, int min, int max)
	{
		int num = Mathf.CeilToInt(RandomNumberInNormalDistribution(a, b));
		while (num < min || num > max)
		{
			num = Mathf.CeilToInt(RandomNumberInNormalDistribution(a, b));
		}
		return num;
	}

	public static float RandomNumberInNormalDistribution(float a, float b)
	{
		GException.G_Assert(m_bRandomInited);
		return KMathUtl.GetNumberInNormalDistribution(a, b);
	}

	/// <summary>
	/// A negative curday leaves DayCount unchanged. For example, h = 8 gives DaySecond 8/24*600 =
	/// 200, and daycount is wrapped by the year length.
	/// </summary>
	public void SetDay(int daycount, float h, int curday = -1)
	{
		if (curday >= 0)
		{
			DayCount = curday;
		}
		YearDayCount = daycount % Weather.YearLength;
		DaySecond = h / 24f * 600f;
		ChangeDay();
	}

	/// <summary>
	/// Updates the weather every rendered frame once the world has started. The simulation itself
	/// advances in Step.
	/// </summary>
	public void Render(float dt)
	{
		if (IsStart)
		{
			Weather.Update(dt);
		}
	}

	/// <summary>
	/// Does nothing before start or in debug mode. When DaySecond reaches 600, the day and year-day
	/// counters rise and the year wraps at Weather.YearLength. DaySecond is reset to 0, so any
	/// excess beyond 600 is dropped.
	/// </summary>
	public void Step(float dt)
	{
		if (!IsStart || GameMain.Instance.DebugMode)
		{
			return;
		}
		if (CHelper != null)
		{
			CHelper.Step(dt);
		}
		if (XianHe < DayCount && RandomRate(0.001f))
		{
			for (int i = 0; i < 4; i++)
			{
				if (RandomRate(0.01f))
				{
					MapRender.Instance.AddXianHe();
				}
			}
			XianHe = DayCount;
		}
		FrameCount++;
		EventMgr.Instance.EventTrigger(g_emEvent.UpdateFrame);
		TolSecondTemp += dt;
		// For example, with dt 0.03 per frame the buffer reaches 0.12 on the fourth frame, and
		// 0.12 is then added to the total.
		if (TolSecondTemp >= 0.1f)
		{
			TolSecondD += TolSecondTemp;
			TolSecondTemp = 0f;
		}
		DaySecond += dt;
		if (DaySecond >= 600f)
		{
			DayCount++;
			YearDayCount++;
			if (YearDayCount >= Weather.YearLength)
			{
				YearDayCount = 0;
				YearCount++;
				GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.YearChange, YearCount);
			}
			DaySecond = 0f;
			ChangeDay();
		}
		map.Step(dt);
		Weather.Step(dt);
		Warehouse.Step(dt);
		if (Newborn > 0f)
		{
			Newborn -= dt;
			if (Newborn <= 0f)
			{
				Newborn = 0f;
				GameWatch.Instance.StartCoroutine(NewBorn());
			}
		}
	}

	/// <summary>
	/// There is a 0.001 chance of building the NPC from reincarnation data. Otherwise, or when no
	/// data is returned, a plain random Human is made.
	/// </summary>
	private IEnumerator NewBorn()
	{
		Wnd_GameStartDesc.Instance.Show(TFMgr.Get("春去冬来，草长莺飞。数年后……"));
		yield return new KWaitForSeconds(1f);
		map.RandomKillSchool();
		Npc npc = null;
		if (RandomRate(0.001f))
		{
			ReincarnateData reincarnateData = NpcMgr.Instance.RandomReincarnateData(true);
			if (reincarnateData != null)
			{
				npc = NpcRandomMechine.RandomNpc("Human", reincarnateData.Sex, 0, null, reincarnateData.LastName, reincarnateData.FristName, isLead: true);
			}
		}
		if (npc == null)
		{
			npc = NpcRandomMechine.RandomNpc("Human");
		}
		ThingMgr.Instance.EquptNpc(npc, 0, (g_emNpcRichLable)RandomRange(0, 5));
		npc.SetCamp(g_emFightCamp.Player);
		npc.ChangeRank(g_emNpcRank.Worker, changerank: true);
		npc.AddModifier("Character_Initialization");
		npc.AddMood("BaseExpect1");
		NpcMgr.Instance.AddNpc(npc, map.RandomBronGrid(), map, g_emFightCamp.Player);
		if (WorldMgr.Instance.curWorld.map.Biomedef.BeginItem2 != null)
		{
			foreach (ItemGroup key in WorldMgr.Instance.curWorld.map.Biomedef.BeginItem2)
			{
				int num = key.Count;
				string text = key.Name;
				// A count of zero or less means a full stack of that item's MaxStack.
				if (num <= 0)
				{
					num = ThingMgr.Instance.GetDef(g_emThingType.Item, text).MaxStack;
				}
				map.DropItems(text, key.Stuff, num, npc.Key, spiltPile: true, checkEmpty: true);
			}
		}
		npc.JobEngine.BeginJobImmediately(JobMgr.Instance.CreateJob("JobIdle", null, 20f, "ksLRDL", TFMgr.Get("观察四周")));
		yield return new WaitForSeconds(10f);
		Wnd_GameStartDesc.Instance.wait = 0.1f;
		yield return new WaitForSeconds(1f);
		MapCamera.Instance.LookKey(npc.Key);
		GameEventMgr.Instance.TriggerEvent(10029, npc);
	}

	/// <summary>
	/// Clears KongMing and raises DayChange for the new day. The achievement unlocks only after the
	/// app has run for 14400 seconds (4 hours) and the local clock reads hours 0–5.
	/// </summary>
	private void ChangeDay()
	{
		KongMing = false;
		EventMgr.Instance.EventTrigger(g_emEvent.DayChange);
		Weather.ChangeDay();
		if (Time.realtimeSinceStartup >= 14400f)
		{
			DateTime now = DateTime.Now;
			if (now.Hour <= 5 && now.Hour >= 0)
			{
				GameWatch.Instance.Achievement.UnLockAchievement(2023);
			}
		}
	}

	public bool CheckActionCondition(ActionCondition con, Npc npc)
	{
		return true;
	}

	/// <summary>
	/// Adds the half-cell offset so that positions round to the nearest grid cell.
	/// </summary>
	public int Position2GridKey(Vector3 pos)
	{
		return GridMgr.Inst.Postion2Key(pos + P05);
	}

	public Vector3 Key2Position(int key)
	{
		return GridMgr.Inst.Grid2Postion(key);
	}

	public Vector3 Key2Position(int a, int b)
	{
		return GridMgr.Inst.Grid2Postion(a, b) - P05;
	}

	/// <summary>
	/// Clearing Instance makes the pending coroutines stop at their null checks.
	/// </summary>
	public void Destroy()
	{
		map.Destroy();
		map = null;
		Instance = null;
	}

	public void AddMood2AllPlayerNpc(string name, string ex = null)
	{
		List<Npc> playerActiveNpcs = map.Things.GetPlayerActiveNpcs();
		foreach (Npc item in playerActiveNpcs)
		{
			item.AddMood(name, ex);
		}
	}

	/// <summary>
	/// With remove set, the named favour towards him is removed from each player NPC instead of
	/// being added.
	/// </summary>
	public void AddFavour2AllPlayerNpc(string name, Npc him, bool remove = false)
	{
		List<Npc> playerActiveNpcs = map.Things.GetPlayerActiveNpcs();
		foreach (Npc item in playerActiveNpcs)
		{
			if (remove)
			{
				item.PropertyMgr.RelationData.RemoveFavour(him, name);
			}
			else
			{
				item.AddFavour(him, name);
			}
		}
	}
}
