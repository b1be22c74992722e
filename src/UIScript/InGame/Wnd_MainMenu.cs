/*
 * Builds the main menu window and turns its button clicks into start settings on
 * GameWatch.Instance (mode, driver, size level, seed, load file), after which the GameWorld scene
 * is loaded. A remote-settings refresh starts a coroutine that downloads a version number and
 * update text. winupdate shows that text at once if EnterScreen has already run, and otherwise
 * EnterScreen shows it later. On the first open in a process, a stored or typed key is checked
 * over the network before play. The window also lists and deletes save files and enables buttons
 * each frame. Dispose unhooks the remote-settings handler that OnInit added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using DG.Tweening.Core;
using fs;
using FairyGUI;
using UnityEngine;
using UDebug = UnityEngine.Debug;
using UnityEngine.SceneManagement;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_MainMenu:Window
{
	/// <summary>
	/// Show replaces this each time, so at most one menu created through Show is alive.
	/// </summary>
	public static Wnd_MainMenu Instance;
	UI_GameMenu UIInfo;
	Controller m_Mode;
	String GameKey;
	/// <summary>
	/// Version number found by GetUpdate that the player has not yet acknowledged; 0 means nothing
	/// is pending.
	/// </summary>
	public float NeedShow = 0;
    /// <summary>
    /// Counts clicks on m_n45 made while LeftControl is held; at 10 it enables m_n35.
    /// </summary>
    private int build = 0;

	/// <summary>
	/// Set only by EnterScreen; GetUpdate reads it to decide whether to show the update window now
	/// or leave it to EnterScreen.
	/// </summary>
	private bool enterscreen = false;
	/// <summary>
	/// Static, so it survives the window being recreated: the key check and m_Desc only happen on
	/// the first open in the process.
	/// </summary>
	private static bool FristOpen = true;

	Wnd_Update winupdate = new Wnd_Update();
	public Wnd_MainMenu()
	{

	}

	/// <summary>
	/// The old instance is hidden and disposed first, which also removes its RemoteSettings
	/// handler, before the new one is shown.
	/// </summary>
	public static void Show()
	{
		if (Instance != null)
		{
			Instance.HideImmediately();
			Instance.Dispose();
		}
		Instance = new Wnd_MainMenu();
		Instance.ShowOrUpdate();
	}

	protected override void OnInit()
	{
		// Subscribing before ForceUpdate lets the refreshed settings reach CheckGameVaild on this
		// window.
		RemoteSettings.Updated += CheckGameVaild;
		RemoteSettings.ForceUpdate();
		GameWatch.Instance.InitUISystem();
		UIInfo = (XiaWorld.UI.InGame.UI_GameMenu)UI_GameMenu.CreateInstance();
		contentPane = UIInfo;
		UIInfo.opaque = false;
		modal = true;
        // Starts disabled; the classic-mode button or ten Ctrl-held clicks on m_n45 enable it.
        UIInfo.m_n35.enabled = false;
        GameWatch.Instance.NormalBegin = true;
		UIInfo.m_Desc.visible = FristOpen;
        // Clicks without Ctrl are ignored rather than resetting build, so ten Ctrl clicks need not
        // be in a row.
        UIInfo.m_n45.onClick.Add(delegate
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                build++;
                if (build >= 10)
                {
                    UIInfo.m_n35.enabled = true;
                }
            }
        });
		if (FristOpen)
		{
			CheckGameKey();
		}
		FristOpen = false;
		// Page controller: index 1 is classic setup, 2 the save list, 3 the variant opened by
		// m_n67, and the back buttons return to 0.
		m_Mode = UIInfo.GetControllerAt(0);
		// "Teach" becomes 1 only through the tutorial button m_n32; until then these three buttons
		// just show a locked message.
		if (GlobleDataMgr.Instance.GetInt("Teach", 0) > 0)
		{
			UIInfo.m_n6.grayed = false;
			UIInfo.m_n6.onClick.Add(delegate
			{
				// With NewCount 0 a confirmation opens, and the seed and page change only on
				// answer "1". DriverChanged and enabling m_n35 below run right away, before any
				// answer.
				if (GlobleDataMgr.Instance.NewCount == 0)
				{
                    Wnd_Message.Show(TFMgr.Get("我们强烈建议您先进行一次[color=#D06508]新人模式[/color]。\n新人模式下会使用我们预制好的地图和角色开局，这会让您更加容易上手并熟悉游戏。\n当然这并不是必须的,确定要使用经典模式吗？"), 2, delegate (string rs)
					{
						if (rs == "1")
						{
							// The seed comes from the absolute hash of the current time, converted
							// by Nums2BigString.
							GameWatch.Instance.Seed = GameUlt.Nums2BigString(Mathf.Abs(DateTime.Now.GetHashCode()));
							m_Mode.selectedIndex = 1;
						}
					});
				}
				else
				{
					GameWatch.Instance.Seed = GameUlt.Nums2BigString(Mathf.Abs(DateTime.Now.GetHashCode()));
					m_Mode.selectedIndex = 1;
				}
				DriverChanged();
				UIInfo.m_n35.enabled = true;
			});
			UIInfo.m_n64.grayed = false;
			UIInfo.m_n64.onClick.Add(delegate
			{
				// Skips the setup page and starts at once with fixed values: seed "49589", driver
				// "EasyFate", size level 0 and no load file.
				GameWatch.Instance.NewbeeMode = true;
				GameWatch.Instance.RealMode = false;
				m_Mode.selectedIndex = 0;
				GameWatch.Instance.SizeLevel = 0;
				GameWatch.Instance.DriverName = "EasyFate";
				GameWatch.Instance.LoadFile = "";
				GameWatch.Instance.LoadVersion = 0;
				GameWatch.Instance.ReplayFile = "";
				GameWatch.Instance.Mode = g_emGameMode.Normal;
				GameWatch.Instance.Seed = "49589";
				SceneManager.LoadScene("GameWorld");
			});
			UIInfo.m_n67.onClick.Add(delegate
			{
				GameWatch.Instance.Seed = GameUlt.Nums2BigString(Mathf.Abs(DateTime.Now.GetHashCode()));
				// Forces driver index 0 and unticks m_n35, and page 3 later makes m_n17 start in
				// Build mode.
				m_Mode.selectedIndex = 3;
				UIInfo.m_n16.selectedIndex = 0;
				// 太虚幻境左侧信息面板选中
				UIInfo.m_n54.visible = true;
				UIInfo.m_n53.text = TFMgr.Get("太虚幻境\n无事件发生\n无角色存在\n瞬间完成建造\n虚空造物\n随意调整时间\n随意召唤天气\n适合大部分玩家");
				UIInfo.m_n35.selected = false;
			});
		}
		else
		{
			UIInfo.m_n6.onClick.Add(delegate
			{
				Wnd_Message.Show(TFMgr.Get("经典模式需要先完成基础教学才能解锁"), 1);
			});
			UIInfo.m_n64.onClick.Add(delegate
			{
				Wnd_Message.Show(TFMgr.Get("新人模式需要先完成基础教学才能解锁"), 1);
			});
			UIInfo.m_n67.onClick.Add(delegate
			{
				Wnd_Message.Show(TFMgr.Get("太虚幻境需要先完成基础教学才能解锁"), 1);
			});
		}
		UIInfo.m_n64.onClick.Add(delegate
		{
		});
		UIInfo.m_n32.onClick.Add(delegate
		{
			GameWatch.Instance.RealMode = false;
			GameWatch.Instance.NewbeeMode = false;
			// Setting and saving "Teach" here unlocks the other modes the next time the menu is
			// built.
			GlobleDataMgr.Instance.SetInt("Teach", 1);
			GameWatch.Instance.Mode = g_emGameMode.Normal;
			GlobleDataMgr.SaveData();
			GameWatch.Instance.LoadFile = ".Teach.";
			SceneManager.LoadScene("GameWorld");
		});
		UIInfo.m_n8.onClick.Add(delegate
		{
			m_Mode.selectedIndex = 2;
			UpdateSaveFile();
		});
		UIInfo.m_n10.onClick.Add(delegate
		{
			GlobleDataMgr.SaveData();
			Application.Quit();
		});
		// Ticking is refused when the driver index is 0. With NewCount below 5, a confirmation
		// appears, and any answer other than "1" unticks it again.
		UIInfo.m_n35.onClick.Add(delegate
		{
			if (UIInfo.m_n16.selectedIndex == 0)
			{
				Wnd_Message.Show(TFMgr.Get("波澜不惊不能开启真仙模式"), 1);
				UIInfo.m_n35.selected = false;
			}
			else
			{
				if (UIInfo.m_n35.selected && GlobleDataMgr.Instance.NewCount < 5)
				{
                    Wnd_Message.Show(TFMgr.Get("我们强烈建议您在进行真仙模式前尽可能的熟悉游戏，真仙模式下您将会面临极大的挑战。\n确定要打开真仙模式吗？"), 2, delegate (string rs)
					{
						if (rs != "1")
						{
							UIInfo.m_n35.selected = false;
						}
					});
				}
			}
		});
		UIInfo.m_n16.onChanged.Add(DriverChanged);

		// Copies the setup choices into GameWatch. For example, size index 2, m_n35 ticked and
		// page 1 give SizeLevel 2, Mode HardCore and RealMode true. On page 3 Mode becomes Build,
		// but RealMode keeps whatever the tick set.
		UIInfo.m_n17.onClick.Add(delegate
		{
			GameWatch.Instance.RealMode = false;
			GameWatch.Instance.NewbeeMode = false;
			GameWatch.Instance.SizeLevel = UIInfo.m_n15.selectedIndex;
			GameWatch.Instance.DriverName = UIInfo.m_n16.value;
			GameWatch.Instance.LoadFile = "";
			GameWatch.Instance.LoadVersion = 0;
			GameWatch.Instance.ReplayFile = "";
			GameWatch.Instance.Mode = UIInfo.m_n35.selected ? g_emGameMode.HardCore : g_emGameMode.Normal;
			if (GameWatch.Instance.Mode == g_emGameMode.HardCore)
			{
				GameWatch.Instance.RealMode = true;
			}
			if (UIInfo.m_Mode.selectedIndex == 3)
			{
				GameWatch.Instance.Mode = g_emGameMode.Build;
			}
			GameWatch.Instance.BuryingPoint(BuryingPointType.StartNewGame, new Dictionary<string, object>()
			{
				{"RealMode",GameWatch.Instance.RealMode },
				{"SizeLevel" ,GameWatch.Instance.SizeLevel },
				{"DriverName", GameWatch.Instance.DriverName },
				{"Mode", GameWatch.Instance.Mode }
			});
			SceneManager.LoadScene("GameWorld");
		});
		UIInfo.m_loadbg.m_n5.onClick.Add(delegate
		{
			m_Mode.selectedIndex = 0;
		});
		UIInfo.m_bbg.m_n5.onClick.Add(delegate
		{
			m_Mode.selectedIndex = 0;
		});
		UIInfo.m_n36.onClick.Add(delegate
		{
			Wnd_Achievement.ShowWnd();
		});
		UIInfo.m_n24.onClick.Add(delegate
		{
			// The item's fields come from UpdateSaveFile: data is the save name, data2 the too-old
			// flag, data3 the version and data4 the mode; old saves need a confirmation first.
			if (UIInfo.m_n22.selectedIndex >= 0)
			{
				GButton item = (GButton)UIInfo.m_n22.GetChildAt(UIInfo.m_n22.selectedIndex).asButton;

				if ((bool)item.data2)
				{
                    Wnd_Message.Show(TFMgr.Get("该存档的版本号过低，我们无法保证数据的正确性。\n继续尝试读取该存档么？"), 2, delegate (string rs)
					{
						if (rs == "1")
						{
							GameWatch.Instance.RealMode = false;
							GameWatch.Instance.NewbeeMode = false;
                            GameWatch.Instance.LoadFile = "";
							GameWatch.Instance.LoadFile = (string)item.data;
							GameWatch.Instance.LoadVersion = (float)item.data3;
							GameWatch.Instance.Mode = (g_emGameMode)item.data4;
							SceneManager.LoadScene("GameWorld");
						}
					}, true, TFMgr.Get("读取存档"));
				}
				else
				{
					GameWatch.Instance.RealMode = false;
					GameWatch.Instance.NewbeeMode = false;
                    GameWatch.Instance.LoadFile = "";
					GameWatch.Instance.LoadFile = (string)item.data;
					GameWatch.Instance.LoadVersion = (float)item.data3;
					GameWatch.Instance.Mode = (g_emGameMode)item.data4;
					SceneManager.LoadScene("GameWorld");
				}
			}
		});
		UIInfo.m_banben.text = Application.version;
		UIInfo.m_n26.onClick.Add(delegate
		{
			winupdate.ShowOrUpdate();
		});
		UIInfo.m_updatebg.m_n5.onClick.Add(delegate
		{
			UIInfo.m_Update.selectedIndex = 0;
		});
		UIInfo.m_n12.onClick.Add(delegate
		{
			Wnd_Setting.Instance.ShowOrUpdate();
		});
		UIInfo.m_n38.onClick.Add(delegate
		{
			// EnterScreen runs only once transition t2 finishes, so enterscreen stays false while
			// it plays.
			UIInfo.GetTransition("t2").Play(delegate
			{
				UIInfo.m_Desc.visible = false;
				EnterScreen();
			});
		});
        UIInfo.m_n59.onClick.Add(delegate
        {
            // The input is prefilled with the current seed, and an empty answer keeps that seed.
            Wnd_Message.Show(GameWatch.Instance.Seed, 2, rs =>
            {
                if (string.IsNullOrEmpty(rs) == true)
                {
                    return;
                }

                GameWatch.Instance.Seed = rs;
            }, true, TFMgr.Get("地图种子"), 1); 
        });
		MakeFullScreen();
		winupdate.Init();
	}

	private void Check()
	{
		UDebug.Log(EventMgr.Instance);
		UDebug.Log(LuaMgr.Instance);
		UDebug.Log(ReplayMgr.Instance);
		UDebug.Log(MapStoryMgr.Instance);
		UDebug.Log(SchoolGlobleMgr.Instance);
		UDebug.Log(SchoolMgr.Instance);
		UDebug.Log(PropertyMgr.Instance);
		UDebug.Log(ModifierMgr.Instance);
		UDebug.Log(BiomenMgr.Instance);
		UDebug.Log(PlacesMgr.Instance);
		UDebug.Log(PracticeMgr.Instance);
		UDebug.Log(TerrainMgr.Instance);
		UDebug.Log(ThingMgr.Instance);
		UDebug.Log(AreaMgr.Instance);
		UDebug.Log(CommandMgr.Instance);
		UDebug.Log(NpcMgr.Instance);
		UDebug.Log(EsotericaMgr.Instance);
		UDebug.Log(WorldMgr.Instance);
		UDebug.Log(JobMgr.Instance);
		UDebug.Log(GameEventMgr.Instance);
		UDebug.Log(UILogicMgr.Instance);
		UDebug.Log(TeachExMgr.Instance);
		UDebug.Log(SaveMgr.Instance);
		UDebug.Log(MsgMgr.Instance);
	}

	/// <summary>
	/// Shows a pending update if GetUpdate found one, and a one-time large page whose shown state
	/// is kept in PlayerPrefs "ShowUpdateBig".
	/// </summary>
	private void EnterScreen()
	{
		ModsMgr.Instance.ShowMsg();
		if (NeedShow > 0)
		{
			winupdate.ShowOrUpdate();
		}
		if (PlayerPrefs.GetInt("ShowUpdateBig",0) == 0)
		{
			winupdate.ShowOrUpdate(1);
			PlayerPrefs.SetInt("ShowUpdateBig", 1);
		}
		enterscreen = true;
	}

	/// <summary>
	/// Storing NeedShow as "CurV" makes GetUpdate's comparison treat that version as seen on later
	/// runs.
	/// </summary>
	public void UpdateGotIt()
	{
		if (NeedShow > 0)
		{
			GlobleDataMgr.Instance.SetFloat("CurV", NeedShow);
			NeedShow = 0;
		}
	}

	/// <summary>
	/// Indexed by m_n16.selectedIndex, so the driver list must not have more than three entries.
	/// </summary>
	static string[] DriverDesc = new string[]
	{
        // 难度选择界面右侧难度说明
            TFMgr.Get("波澜不惊\n事件发生的概率正常\n修炼难度大幅降低\n生存难度大幅降低\n心境调节更容易\n天劫威力较低\n快速模式仅推荐新手游玩"),
            TFMgr.Get("芸芸众生\n事件发生的概率正常\n更快的修炼速度\n更少的参悟消耗\n偶尔会发生危险\n天劫威力正常\n适合大部分玩家"),
            TFMgr.Get("大起大落\n事件发生的概率很频繁\n正常的修炼速度\n正常的参悟消耗\n经常发生激烈的战斗或事件\n天劫威力很强\n适合渴望挑战的玩家")
	};
	private void DriverChanged()
	{
		if (UIInfo.m_n16.selectedIndex == -1)
		{
			return;
		}
		KLog.Dbg(UIInfo.m_n16.selectedIndex.ToString());
		UIInfo.m_n54.visible = true;
		UIInfo.m_n53.text = DriverDesc[UIInfo.m_n16.selectedIndex];
		// Index 0 clears m_n35, matching the rule in m_n35's click handler.
		if (UIInfo.m_n16.selectedIndex == 0)
		{
			UIInfo.m_n35.selected = false;
		}
	}

	/// <summary>
	/// Runs only in the normal gmod; a key kept in PlayerPrefs is checked directly, otherwise the
	/// player is prompted for one.
	/// </summary>
	void CheckGameKey()
	{
		if (GameWatch.Instance.gmod != GameWatch.GMode.normal)
		{
			return;
		}
		GameKey = PlayerPrefs.GetString("GameKey");
		if (String.IsNullOrEmpty(GameKey))
		{
            Wnd_Message.Show("", 1, key =>
            {
                GameKey = key;
                GameWatch.Instance.StartCoroutine(_CheckGameKey());
            }, true, TFMgr.Get("请输入激活码"), 1);
        }
		else
		{
			GameWatch.Instance.StartCoroutine(_CheckGameKey());
		}
	}

	IEnumerator _CheckGameKey()
	{
		// The MD5 of the key names a remote file whose text must equal the key exactly.
		string hash = Assets.USecurity.Md5.ComputeHash(GameKey);
		string filename = String.Format("https://keys.example/gamekey/keys/{0}.txt", hash);
        Wnd_Message wnd = Wnd_Message.Show(TFMgr.Get("验证激活码中……"), 0);
		WWW w = new WWW(filename);
		yield return w;
		wnd.Close();
		// Any request error or text mismatch deletes the stored key, and dismissing the message
		// quits; only a match stores the key.
		if (w == null || !w.isDone || w.error != null || w.text != GameKey)
		{
			PlayerPrefs.DeleteKey("GameKey");
			PlayerPrefs.Save();
            Wnd_Message.Show(TFMgr.Get("激活码错误或者网络异常"), 1, r =>
			{
				Application.Quit();
			});
			yield break;
		}
		PlayerPrefs.SetString("GameKey",GameKey);
		PlayerPrefs.Save();
	}

	void CheckGameVaild()
	{
		GameWatch.Instance.StartCoroutine(GetUpdate());
	}

	/// <summary>
	/// A failed request or unparsable text ends the check silently. For example, CurV 1.2 and a
	/// remote 1.3 give NewV true and m_new showing "1.3".
	/// </summary>
	IEnumerator GetUpdate()
	{
		WWW s = new WWW("https://updates.example/update/v.txt");
		yield return s;
        float V;
        if (!string.IsNullOrEmpty(s.error) || !float.TryParse(s.text, out V))
        {
            yield break;
        }
        bool NewV = GlobleDataMgr.Instance.GetFloat("CurV") < V;
        UIInfo.m_new.visible = NewV;
        UIInfo.m_new.text = V.ToString();

		s = new WWW("https://updates.example/update/update.txt");
		yield return s;
		// These checks come after the second download because the window may be gone or the game
		// scene loaded meanwhile.
		if (UIInfo == null)
		{
			yield break;
		}
		if (SceneManager.GetActiveScene().name == "GameWorld")
		{
			yield break;
		}
		if (NewV)
		{
			NeedShow = V;
			// If the menu is not yet entered, NeedShow alone carries the version, and EnterScreen
			// shows it later.
			if (enterscreen)
			{
				winupdate.ShowOrUpdate();
			}
		}
		winupdate.SetUpdateText(s.text);
	}

	/// <summary>
	/// Lists *.save files, newest write time first, into m_n22. Saves whose header version is below
	/// RemoteSettings "SaveV" get a red version suffix and the old flag.
	/// </summary>
	void UpdateSaveFile()
	{
		string filepath = GFileUtil.LocateFile("saves");
		if (!Directory.Exists(filepath))
		{
			return;
		}
		DirectoryInfo info = new DirectoryInfo(GFileUtil.LocateFile("saves"));
		FileInfo[] files = info.GetFiles("*.save", SearchOption.TopDirectoryOnly);
		List<FileInfo> flist = new List<FileInfo>(files);
		flist.Sort((FileInfo a, FileInfo b) =>
		{
			return b.LastWriteTime.CompareTo(a.LastWriteTime);
		});
		// Pooling out the old rows first keeps reopening the list from duplicating entries.
		UIInfo.m_n22.RemoveChildrenToPool();
		float ver = RemoteSettings.GetFloat("SaveV");
		foreach (var item in flist)
		{
			UI_LoadLable l = UIInfo.m_n22.AddItemFromPool() as UI_LoadLable;
			try
			{
				// Removes the five-character ".save" suffix, so "a.save" becomes "a".
				string SavefileName = item.Name.Remove(item.Name.Length - 5);
				var sameFile = GameUlt.GetFileHead(GFileUtil.LocateFile($"/saves/{SavefileName}.save"));
				string showName = SavefileName;
				// A name that WordCheck flags is shown masked, while data keeps the real name for
				// loading.
				if (GameUlt.WordCheck(showName))
				{
					showName = "*********";
				}
				if (sameFile.M == g_emGameMode.HardCore)
				{
					showName = string.Format(TFMgr.Get("{0}[color=#9e6404][真仙][/color]"), showName);
				}
				if (sameFile.M == g_emGameMode.Build)
				{
					showName = string.Format(TFMgr.Get("{0}[color=#9e6404][幻境][/color]"), showName);
				}
				if (sameFile.V < ver)
				{
					l.title = string.Format("{0}[color=#ff0000]({1})[/color]", showName, sameFile.V);
					l.data = SavefileName;
					l.data2 = true;//old
					l.data3 = sameFile.V;
					l.data4 = sameFile.M;
                    l.tooltips = TFMgr.Get("该存档版本号过低\n") + item.LastWriteTime.ToString();

				}
				else
				{
					l.title = string.Format("{0}", showName);
					l.data2 = false;
					l.data3 = sameFile.V;
					l.data4 = sameFile.M;
					l.data = SavefileName;
					l.tooltips = item.LastWriteTime.ToString();

				}
				l.m_n113.onClick.Add(OnClickDel);
                l.enabled = true;
            }
			catch (Exception e)
			{
				KLog.Err(e.ToString());
                // A file whose header can't be read stays listed but disabled.
                l.enabled = false;
            }
		}
	}

	void OnClickDel(EventContext context)
	{
		// The delete button's parent is the list row whose data holds the save name; the file and
		// the row are removed only after confirmation.
		GComponent parent = context.sender.parent;
		string name = (string)parent.data;
		string fileName = GFileUtil.LocateFile(string.Format("/saves/{0}.save", name));

        Wnd_Message.Show(string.Format(TFMgr.Get("确定要删除存档{0}吗？这将不可逆转。"), name), 2, rs =>
		{
			if (rs == "1")
			{
				File.Delete(fileName);
				UIInfo.m_n22.RemoveChild(parent);
			}
		});
	}

	protected override void OnShowUpdate(params object[] objs)
	{
		// The load-failure messages are shown once, then Error and TempMods are cleared so the
		// next show does not repeat them.
		if (GameWatch.Instance.Error == g_emGameError.LoadFail)
		{
            Wnd_Message.Show(TFMgr.Get("非常抱歉！存档读取失败。\n愤怒的您可能会责怪开发团队，您的确有理由这样做，这本不应该发生。\n我们非常抱歉！请尝试检查你的MOD配置或者读取旧的存档。\n如果需要支持或者报告问题，请发送邮件至:DORROTIXStudio@foxmail.com。"), 1, null, false);
			if (!string.IsNullOrEmpty(GameWatch.Instance.TempMods))
			{
                Wnd_Message.Show(TFMgr.Get("请检查以下MOD是否安装激活并正确排序:") + GameWatch.Instance.TempMods, 1, null, false);
			}
			GameWatch.Instance.TempMods = null;
			GameWatch.Instance.Error = g_emGameError.None;
		}
		// The scene object "BG" is wrapped and placed into m_BGHelper as a native object.
		GoWrapper wrapper = new GoWrapper(GameObject.Find("BG"));
		UIInfo.m_BGHelper.asGraph.SetNativeObject(wrapper);
	}

	protected override void OnUpdate()
	{
		// Load needs a selected save; start needs both a size and a driver selected.
		UIInfo.m_n24.enabled = UIInfo.m_n22.selectedIndex >= 0;
		UIInfo.m_n17.enabled = UIInfo.m_n15.selectedIndex >= 0 && UIInfo.m_n16.selectedIndex >= 0;
		UIInfo.m_saving.visible = GameWatch.Instance.Saving;
		base.OnUpdate();
	}

	public override void Dispose()
	{
		// RemoteSettings.Updated is static, so it is unhooked here to stop refreshes from calling
		// into a disposed window.
		RemoteSettings.Updated -= CheckGameVaild;
		winupdate.Dispose();
		base.Dispose();
	}

	protected override void OnHide()
	{

	}
}
