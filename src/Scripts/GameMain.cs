/*
 * Drives the GameWorld scene. Start runs a coroutine that sets up the UI and builds a MainManager.
 * It then either loads the save named in GameWatch.LoadFile or creates a new world with starting
 * disciples and items. After MainManager.Init finishes, m_bRunning turns on. From then on, Update
 * steps the managers with scaled time, LateUpdate renders them, and OnGUI lets TestManager draw.
 * Update also keeps a frames-per-second figure averaged over about one real second. OnDestroy
 * tears down the MainManager only while it is still the current one.
 */
using System.Collections;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.Fight;

//GameWorld场景的入口：创建MainManager，新建世界或读取存档，之后每帧更新与渲染
public class GameMain : MonoBehaviour
{
    //地图大小按GameWatch.SizeLevel，与World中的生态(128Biome,128Biome,192Biome)对应
    private static readonly int[] MapSizes = new int[] { 128, 128, 192 };

    public static GameMain Instance { get; private set; }

    //调试与测试开关
    public bool DebugMode;
    public bool ShowDebug;
    public bool TestMap;
    public bool TestItem;
    public bool QuickBuild;
    public bool QuickWork;
    public bool NoTilemap;
    public bool NoEvent;
    public bool NoNeed;
    public bool NoDayNight;
    public bool NoBurning;
    public bool AllGod;
    public bool ShowAllBuff;
    public bool Paint;
    public bool CloseAutoSave;

    public int MapSize = 128;
    //新局开始时的门人数
    public int BeginNpcCount = 3;
    public bool TeachMode;
    public bool LoadGame;
    public bool Destorying;
    public string EventDriver;

    private MainManager m_cMain;
    private bool m_bRunning;
    private int m_nFpsFrames;
    private float m_fFpsTime;
    private float m_fFps;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        StartCoroutine(Begin());
    }

    IEnumerator Begin()
    {
        GameWatch watch = GameWatch.Instance;
        watch.InitUISystem();
        //主菜单等开局前的窗口不带进世界
        GRoot.inst.CloseAllWindows();
        // Any non-empty LoadFile means loading instead of a new game. The name ".Teach." also
        // marks the tutorial.
        LoadGame = !string.IsNullOrEmpty(watch.LoadFile);
        TeachMode = watch.LoadFile == ".Teach.";
        //太虚幻境瞬间完成建造
        QuickBuild = watch.Mode == g_emGameMode.Build;
        m_cMain = new MainManager();
        yield return m_cMain.Init();
        // Running is switched on before the load or world creation has finished, so Step and
        // Render already run while those coroutines are in progress.
        m_bRunning = true;
        m_cMain.PreRun();
        if (LoadGame)
        {
            yield return m_cMain.Load();
            // A load that reports any error sends the player back to the menu, and the world never
            // runs.
            if (watch.Error != g_emGameError.None)
            {
                watch.Back2Menu();
                yield break;
            }
            // The world is started before the cameras open and the main window shows, so both see
            // a running world.
            m_cMain.Run();
            MapCamera.Instance.OpenCameras();
            Wnd_GameMain.Instance.Show();
            if (TeachMode)
            {
                TeachExMgr.Instance.Test();
            }
        }
        else
        {
            // SizeLevel is clamped to the table. For example, level 5 clamps to index 2 and gives
            // 192, and a negative level gives index 0 and 128.
            MapSize = MapSizes[Mathf.Clamp(watch.SizeLevel, 0, MapSizes.Length - 1)];
            yield return WorldMgr.Instance.Create();
            // Disciples and starting items are added after the world exists and before Run starts
            // it.
            AddBeginNpcs();
            MainManager.GetManager<TestManager>().GameStart();
            m_cMain.Run();
            World.Instance.PlayerReady();
        }
    }

    //开局的门人与生态给的初始物品，同World.NewBorn；太虚幻境无角色存在(只有World.PlayerReady造的傀儡)
    private void AddBeginNpcs()
    {
        if (World.Instance.GameMode == g_emGameMode.Build)
        {
            return;
        }
        Map map = World.Instance.map;
        // first receives the biome's starting items. It stays null when BeginNpcCount is 0, and
        // then no items are dropped.
        Npc first = null;
        for (int i = 0; i < BeginNpcCount; i++)
        {
            Npc npc = ThingMgr.Instance.CallNpc("Human", (g_emNpcRichLable)World.RandomRange(0, 5), 0);
            // Each disciple joins the player camp at Worker rank before it is placed on a random
            // birth grid of the current map.
            npc.SetCamp(g_emFightCamp.Player);
            npc.ChangeRank(g_emNpcRank.Worker);
            NpcMgr.Instance.AddNpc(npc, map.RandomBronGrid(), map, g_emFightCamp.Player);
            if (first == null)
            {
                first = npc;
            }
        }
        if (first == null || map.Biomedef.BeginItem == null)
        {
            return;
        }
        foreach (ItemGroup group in map.Biomedef.BeginItem)
        {
            int count = group.Count;
            // A Count of zero or less means a full stack. For example, Count 0 for an item whose
            // MaxStack is 50 drops 50.
            if (count <= 0)
            {
                count = ThingMgr.Instance.GetDef(g_emThingType.Item, group.Name).MaxStack;
            }
            map.DropItems(group.Name, group.Stuff, count, first.Key, spiltPile: true, checkEmpty: true);
        }
    }

    void Update()
    {
        m_nFpsFrames++;
        // Unscaled time keeps pausing or game speed out of the FPS figure. For example, 58 frames
        // over 1.02 s gives about 56.9, and then both counters restart.
        m_fFpsTime += Time.unscaledDeltaTime;
        if (m_fFpsTime >= 1f)
        {
            m_fFps = m_nFpsFrames / m_fFpsTime;
            m_nFpsFrames = 0;
            m_fFpsTime = 0f;
        }
        if (m_bRunning)
        {
            // Game logic uses scaled deltaTime, so Time.timeScale changes how fast the world
            // advances.
            m_cMain.Step(Time.deltaTime);
        }
    }

    void LateUpdate()
    {
        if (m_bRunning)
        {
            m_cMain.Render(Time.deltaTime);
        }
    }

    //调试信息(ShowDebug)由TestManager画
    void OnGUI()
    {
        if (m_bRunning)
        {
            MainManager.GetManager<TestManager>().OnGUI();
        }
    }

    public float GetFPS()
    {
        return m_fFps;
    }

    void OnDestroy()
    {
        Destorying = true;
        m_bRunning = false;
        // MainManager.Instance may already belong to another manager. Only the manager this object
        // created, and only while it is still current, is destroyed.
        if (m_cMain != null && MainManager.Instance == m_cMain)
        {
            m_cMain.Destroy();
        }
    }
}
