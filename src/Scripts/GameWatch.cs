/*
 * A persistent object that keeps only its first instance alive across scene loads. Awake loads
 * global data and achievements and reads the saved music volume. Start sets up the UI once and
 * opens the main menu, unless the GameWorld scene is already active. The menu writes new-game or
 * load settings into the public fields, and GameMain reads them when the world scene starts. The
 * object also runs coroutines that outlive a scene, returns to the menu scene, logs statistics
 * events, and writes bug reports under saves/bugs. It records the last requested music, sound and
 * voice names without playing them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using FairyGUI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using XiaWorld;
using XiaWorld.JsonConver;
using XiaWorld.UI.InGame;

//常驻对象(第一个场景里，切场景不销毁)：载入全局数据，初始化界面，显示主菜单；
//保存主菜单选好的开新局/读档参数，给各处提供协程、存档状态与音乐状态
public class GameWatch : MonoBehaviour
{
    //发行版本：normal为普通版(激活码)，ST为Steam，WG为WeGame
    public enum GMode
    {
        normal,
        ST,
        WG,
    }

    public static GameWatch Instance { get; private set; }

    /// <summary>
    /// With TypeNameHandling.Auto, Json.NET writes a type name wherever the actual type differs
    /// from the declared one, so derived objects load back as their own type. Reference loops are
    /// skipped instead of throwing. The three converters handle area definitions, definitions and
    /// vectors.
    /// </summary>
    public static JsonSerializerSettings JsonSetting = new JsonSerializerSettings()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        Converters = new List<JsonConverter>() { new AreaDefConverter(), new DefConverter(), new VectorConverter() },
    };

    public GMode gmod = GMode.normal;
    public AchievementMgr Achievement;

    //开新局或读档的参数(主菜单设置)
    public g_emGameMode Mode;
    public int SizeLevel;
    public string DriverName;
    public string Seed;
    public bool NewbeeMode;
    public bool RealMode;
    public string LoadFile;
    public float LoadVersion;
    public string ReplayFile;
    public bool NormalBegin;

    public g_emGameError Error;
    public string TempMods;
    public string FaildMsg;
    public bool TrueQuit;
    public bool Saving;
    public bool SaveMsg;
    public bool isSubmitting;

    //载入/存档进度的标题与当前步骤
    public string TipTitle;
    public string CoroutineTip;

    //没有声音设备：记录正在播放的音乐与音效
    public string BGM;
    public bool BGMLoop;
    public float MusicVolume = 1f;
    public string UnderSound;
    public string Voice;
    public string UIAudio;

    private string m_sMenuScene;
    private bool m_bUIInited;

    public bool WG_P
    {
        get { return gmod == GMode.WG; }
    }

    void Awake()
    {
        // Any later copy destroys itself and skips all setup, so the first instance keeps its
        // state and data.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // The scene active at the first Awake is remembered as the menu scene that Back2Menu loads
        // again.
        m_sMenuScene = SceneManager.GetActiveScene().name;
        GlobleDataMgr.LoadData();
        TFMgr.Instance.Init();
        Achievement = new AchievementMgr();
        Achievement.Init();
        //玩家在系统设置里定的音乐音量
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
    }

    void Start()
    {
        // A copy rejected in Awake must not set up the UI or open a second menu.
        if (Instance != this)
        {
            return;
        }
        InitUISystem();
        // When the game starts straight in GameWorld, no menu opens, because GameMain builds the
        // world there.
        if (SceneManager.GetActiveScene().name != "GameWorld")
        {
            Wnd_MainMenu.Show();
        }
    }

    public void InitUISystem()
    {
        // Both Start and GameMain call this. The flag makes sure the UI package, the bindings and
        // the mods are set up only once.
        if (m_bUIInited)
        {
            return;
        }
        m_bUIInited = true;
        UIPackage.AddPackage("UI/InGame");
        InGameBinder.BindAll();
        ModsMgr.Instance.Init();
    }

    //在常驻对象上跑的协程，不随场景结束
    public void StartMonoCoroutine(IEnumerator routine)
    {
        StartCoroutine(routine);
    }

    //自动存档间隔(分钟)，0为不自动存档
    public float GetAutoSaveTime()
    {
        // The value is stored as an int and falls back to 10 when the player never changed it.
        return PlayerPrefs.GetInt("AutoSaveTime", 10);
    }

    public void Back2Menu()
    {
        StartCoroutine(DoBack2Menu());
    }

    IEnumerator DoBack2Menu()
    {
        SceneManager.LoadScene(m_sMenuScene);
        // LoadScene only takes effect on the next frame, so the coroutine waits a frame before it
        // resets the time scale and shows the menu in the new scene. Because it runs on this
        // persistent object, the coroutine survives the scene change.
        yield return null;
        Time.timeScale = 1f;
        Wnd_MainMenu.Show();
    }

    //统计埋点：没有统计服务器，记到日志
    public void BuryingPoint(BuryingPointType type, object value)
    {
        // A dictionary value is logged as key=value pairs joined by commas. For example, {Count:3,
        // Name:A} gives "Count=3,Name=A". Any other value is logged through Convert.ToString,
        // which gives empty text for null.
        IDictionary<string, object> dic = value as IDictionary<string, object>;
        string txt = Convert.ToString(value);
        if (dic != null)
        {
            List<string> items = new List<string>();
            foreach (KeyValuePair<string, object> kv in dic)
            {
                items.Add(kv.Key + "=" + kv.Value);
            }
            txt = string.Join(",", items.ToArray());
        }
        KLog.Log(KLogLevel.Log, "BuryingPoint {0}:{1}", type, txt);
    }

    //问题报告：没有网络，写到存档目录的bugs下(需要时附带一个存档)
    public void CreateBugReport(string title, string desc, bool withsave, string contact)
    {
        StartCoroutine(DoBugReport(title, desc, withsave, contact));
    }

    IEnumerator DoBugReport(string title, string desc, bool withsave, string contact)
    {
        isSubmitting = true;
        // One name is used for both the report file and the optional save, so the report's last
        // line can point to the save.
        string name = "Bug " + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
        // A save is attempted only while a game world exists, and the report is written only after
        // that save coroutine finishes.
        if (withsave && MainManager.Instance != null && World.Instance != null)
        {
            yield return MainManager.Instance.Save(false, name, true);
        }
        string dir = GFileUtil.LocateFile("/saves/bugs");
        Directory.CreateDirectory(dir);
        // The report holds the title, description, contact and save name on separate lines. The
        // save name is empty when no save was requested.
        File.WriteAllText(Path.Combine(dir, name + ".txt"), string.Format("{0}\n{1}\n{2}\n{3}", title, desc, contact, withsave ? name : string.Empty));
        isSubmitting = false;
        Wnd_Bug.Instance.FinishSubmitting();
    }

    public void PlayBGM(string name, bool loop = true, bool fade = true)
    {
        // Only the requested name and loop flag are recorded. IsPlayingBGM then reports true for
        // any non-empty name.
        BGM = name;
        BGMLoop = loop;
    }

    public bool IsPlayingBGM()
    {
        return !string.IsNullOrEmpty(BGM);
    }

    public void ChangeMusicVolume(float volume, bool fade = true)
    {
        MusicVolume = volume;
    }

    public void PlayUnder2(string name)
    {
        UnderSound = name;
    }

    public void PlayVoice(string path)
    {
        Voice = path;
    }

    public void PlayUIAudio(string path)
    {
        UIAudio = path;
    }
}
