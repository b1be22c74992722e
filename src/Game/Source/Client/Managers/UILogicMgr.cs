/*
 * Routes in-game map input to one active UI logic mode plus an always-on global mode, and holds UI
 * data loaded at startup: main menu entries grouped by kind and type, help entries, mini help rows
 * and teacher lines. Init sets the static Instance, loads the data, registers the mode objects and
 * enters Select. After that, Step, OnUpdate and the map click, drag and scroll handlers forward to
 * the global mode first and then to the mode stored in Mode. Windows are cached one per type until
 * Destroy hides and disposes them, and click, drag-begin and drag-end events are also recorded for
 * replay.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Linq;
using UnityEngine;
using FairyGUI;
using XiaWorld.UI.InGame;

namespace XiaWorld
{
	public class UILogicMgr : IManagerModule
	{
		/// <summary>
		/// Set by Init; Step does nothing until it is true.
		/// </summary>
		private bool inited;
		public static UILogicMgr Instance { get; private set; }
		public g_emUILogicMode Mode { get; private set; }
		/// <summary>
		/// When true, OnMapClick returns at once; drags and scrolls are still forwarded.
		/// </summary>
		public bool NoClick;
		/// <summary>
		/// Stage camera culling mask saved while the UI is hidden, restored when it is shown again.
		/// </summary>
		private int oldmask;
		/// <summary>
		/// True between a drag begin and a drag end; the active mode gets drag moves and ends only
		/// while it is set, while the global mode gets them always.
		/// </summary>
		private bool draging;
		/// <summary>
		/// One row of Teacher.txt: a text key and the unlock level needed before GetRandomTeacher
		/// may pick it; an entry with a negative UnLock is never picked.
		/// </summary>
		private class TeachData
		{
			public int id;
			public string txt;
			public int UnLock;
		}

		/// <summary>
		/// Translated Type, Display and Desc for one main menu entry, read from the language
		/// MainList files.
		/// </summary>
		private class LngData
		{
			public string Type;
			public string Display;
			public string Desc;
		}
		/// <summary>
		/// Main menu entries grouped first by Kind, then by Type, with an empty Type filed as
		/// "Main"; each list keeps load order.
		/// </summary>
		public Dictionary<string, Dictionary<string, List<UIMainMenuListDef_Data>>> MainMenuListDatas { get; private set; }
		/// <summary>
		/// Mode objects keyed by the int value of g_emUILogicMode, filled once in Init.
		/// </summary>
		Dictionary<int, UILogicModeBase> m_mapModes = new Dictionary<int, UILogicModeBase>();
		UILogicMode_Global m_Global = new UILogicMode_Global();

		Dictionary<string, UIHelpDef> mapHelpData = new Dictionary<string, UIHelpDef>();
		Dictionary<int, MiniHelpDef> mapMiniHelps = new Dictionary<int, MiniHelpDef>();
		Dictionary<int, TeachData> mapTeacher = new Dictionary<int, TeachData>();            //老师教导
        /// <summary>
        /// Window cache keyed by the type's full name, holding one instance per window class.
        /// </summary>
        Dictionary<string, Window> Windows = new Dictionary<string, Window>();

		public override void Destroy()
		{
			// Each cached window is hidden before it is disposed; the modes then get OnDestroy and
			// Instance is cleared, so GetWindow returns null afterwards.
			foreach (var kv in Windows)
			{
                kv.Value.Hide();
				kv.Value.Dispose();
			}
			Windows.Clear();
			foreach (var kv in m_mapModes)
				kv.Value.OnDestroy();
			Instance = null;
		}

		bool camerashow = true;
		public void HideOrShowUI()
		{
			HideOrShowUI(!camerashow);
		}
		public void HideOrShowUI(bool v)
		{
			// A repeated call with the same state returns here, which keeps a second hide from
			// overwriting oldmask with 0.
			if(camerashow==v)return;

			if(!v)
			{
				// A culling mask of 0 makes the stage camera draw no layers; the old mask is kept
				// so it can be restored.
				oldmask = StageCamera.main.cullingMask;
				StageCamera.main.cullingMask = 0;
			}
			else StageCamera.main.cullingMask = oldmask;

			camerashow = v;
			// Touch input and icon rendering follow the same visibility as the camera.
			GRoot.inst.touchable = v;
			RenderPool.Instance.SetIconShow(v);
		}
			

		public override bool PauseUpdate
		{
			get { return true; }
		}

        public T GetWindowInstance<T>() where T : Window, new()
        {
            Window win = null;
            // A missing window is created with new T() and cached, so later calls return that same
            // object.
            string name = typeof(T).ToString();
            if (Windows.TryGetValue(name, out win))
                return (T)win;
            win = new T();
            Windows[name] = win;
            return (T)win;
        }
        public static T GetWindow<T>() where T : Window, new()
        {
            // Returns null before Init or after Destroy.
            if (Instance == null) return null;
            return (T)Instance.GetWindowInstance<T>();
        }

		public override void Init()
		{
			Instance = this;
			inited = true;

			// Stays null for "cn", so the merge below keeps each def's own text.
			Dictionary<string, LngData> Names2Data = null;
			MainMenuListDatas = new Dictionary<string, Dictionary<string, List<UIMainMenuListDef_Data>>>();
			if (TFMgr.Instance.Language != "cn")
			{
				Names2Data = new Dictionary<string, LngData>();

				ModsMgr.Instance.LoadXmlDefs<XmlTexts>(
					$"Language/{TFMgr.Instance.Language}/Settings/Ui/MainList",
					delegate (XmlTexts defs, int flag)
					{
						if (defs != null)
						{
							foreach (var i in defs.texts)
							{
								LngData data = new LngData();
								foreach (XmlElement j in i.Params)
								{
									// Each param element's first child value fills the field of
									// the same name; other element names are ignored.
									if (j.Name == "Type")
										data.Type = j.FirstChild.Value;
									if (j.Name == "Display")
										data.Display = j.FirstChild.Value;
									if (j.Name == "Desc")
										data.Desc = j.FirstChild.Value;
								}
								// A later file with the same text name replaces the earlier entry.
								Names2Data[i.Name] = data;
							}
						}
					},
					"*.xml");
			}

			ModsMgr.Instance.LoadXmlDefs<UIMainMenuListDefs>(
				"Settings/Ui/MainList",
				delegate (UIMainMenuListDefs defs, int flag)
				{
					for (int i = 0; i < defs.Datas.Count; i++)
					{
						UIMainMenuListDef_Data def = defs.Datas[i];
						LngData data = null;
						if (Names2Data != null) Names2Data.TryGetValue(def.Name, out data);
						if (!MainMenuListDatas.ContainsKey(def.Kind))
							MainMenuListDatas[def.Kind] = new Dictionary<string, List<UIMainMenuListDef_Data>>();

						if (data != null)
						{
							// Only non-empty translations override, so a missing field keeps the
							// def's own value.
							if (!string.IsNullOrEmpty(data.Display)) def.Display = data.Display;
							if (!string.IsNullOrEmpty(data.Type)) def.Type = data.Type;
							if (!string.IsNullOrEmpty(data.Desc)) def.Desc = data.Desc;
						}

						string type = def.Type;
						// Example: an entry with Kind "Build" and an empty Type lands in
						// MainMenuListDatas["Build"]["Main"].
						if (string.IsNullOrEmpty(type)) type = "Main";

						if (!MainMenuListDatas[def.Kind].ContainsKey(type))
							MainMenuListDatas[def.Kind][type] = new List<UIMainMenuListDef_Data>();

						MainMenuListDatas[def.Kind][type].Add(def);
					}
				},
				"*.xml");

			m_mapModes.Add((int)g_emUILogicMode.Select, new UILogicMode_Select());
			m_mapModes.Add((int)g_emUILogicMode.Build, new UILogicMode_Build());
			m_mapModes.Add((int)g_emUILogicMode.Command, new UILogicMode_Command());
			m_mapModes.Add((int)g_emUILogicMode.Area, new UILogicMode_Area());
			m_mapModes.Add((int)g_emUILogicMode.IndividualCommand, new UILogicMode_IndividualCommand());
			m_mapModes.Add((int)g_emUILogicMode.MagicCommand, new UILogicMode_MagicCommand());
			// Must come after the modes are registered, since ChangeMode indexes m_mapModes with
			// the new mode.
			ChangeMode(g_emUILogicMode.Select);
			m_Global.OnModeEnter();
			InitHelpData();
			InitMiniHelpData();
			InitTeacherData();
		}
		public void InitHelpData()
		{
			mapHelpData.Clear();

			string DesignFile = ModsMgr.Instance.OpenTextLanguageOveride("Settings/Ui/Help.xml");
			XmlSerializer xs = new XmlSerializer(typeof(UIHelpDefs));
			// Each help entry is added by Name; a duplicate Name makes Dictionary.Add throw and
			// stops the load.
			UIHelpDefs data = (UIHelpDefs)xs.Deserialize(new System.IO.StringReader(DesignFile));
			for (int i = 0; i < data.Datas.Count; i++)
			{
				UIHelpDef def = data.Datas[i];
				mapHelpData.Add(def.Name, def);
			}
		}

		public MiniHelpDef GetMiniHelpData(int id)
		{
			MiniHelpDef data = null;
			mapMiniHelps.TryGetValue(id, out data);
			return data;
		}
		public void ShowMiniHelp(int id, bool rc = true)
		{
			// Mini help is suppressed in teach mode, while loading, and in the Challenge and Build
			// game modes.
			if (GameMain.Instance.TeachMode || WorldMgr.Instance.IsLoading || World.Instance.GameMode == g_emGameMode.Challenge || World.Instance.GameMode == g_emGameMode.Build)
				return;
			if (GlobleDataMgr.Instance.CheckMiniHelp(id))
				return;
			// With rc true the id is passed to SetMiniHelp before the panel opens; with rc false
			// the panel opens without that call.
			if (rc)
				GlobleDataMgr.Instance.SetMiniHelp(id);
			Wnd_TalkPanel.ShowMiniHelp(id);
		}
		private void InitTeacherData()
		{
			mapTeacher.Clear();

			string DesignFile = ModsMgr.Instance.OpenTextLanguageOveride("Settings/Ui/Teacher.txt");
			KTabObject tab = KTabReader.OpenString(DesignFile, Encoding.UTF8);

			// Data rows start at row 3 and run through tab.Row inclusive; a row that throws is
			// logged with its number and skipped, and the rest still load.
			for (int i = 3; i <= tab.Row; i++)
			{
				try
				{
					int id = tab.GetValue(i, "ID", 0);
					if (id <= 0) continue; //设置规则不需要ID为0的数据

					TeachData data = new TeachData();
					data.id = id;
					data.txt = tab.GetValue(i, "TXT", null);
					data.UnLock = tab.GetValue(i, "Unlock", 0);
					// A later row with the same ID overwrites the earlier one.
					mapTeacher[id] = data;
				}
				catch (Exception e)
				{
					KLog.Err("Settings/Ui/Teacher.txt\nROW:" + i.ToString() + "\n" + e.ToString());
				}
			}
		}

		public string GetRandomTeacher()
		{
			List<int> ex = new List<int>();
			foreach (var kv in mapTeacher)
			{
				// An entry is eligible when UnLock >= 0 and UnLock <= UnLockLevel; for example,
				// UnLock 2 can be picked at level 2 or 3 but not at level 1.
				if (kv.Value.UnLock < 0 || SchoolMgr.Instance.UnLockLevel < kv.Value.UnLock) continue;
					ex.Add(kv.Key);
			}
			// Random.Range with int bounds excludes the maximum, so the index falls in 0..Count-1.
			return GetTeacherData(ex[UnityEngine.Random.Range(0, ex.Count)]);
		}

		public string GetTeacherData(int id)
		{
			TeachData data = null;
			if(mapTeacher.TryGetValue(id, out data))
			{
				return GameDefine.GetFixedStory(null, data.txt, null);
			}
			return null;
		}

		private void InitMiniHelpData()
		{
			mapMiniHelps.Clear();

			string DesignFile = ModsMgr.Instance.OpenTextLanguageOveride("Settings/Ui/MiniHelp.txt");
			KTabObject tab = KTabReader.OpenString(DesignFile, Encoding.UTF8);

			for (int i = 3; i <= tab.Row; i++)
			{
				try
				{
					MiniHelpDef data = new MiniHelpDef();

					//获取各个Value 
					data.ID = tab.GetValue(i, "ID", 0);
					// Only ID 0 is skipped here, so negative IDs are kept, whereas the teacher
					// table drops every ID <= 0.
					if (data.ID == 0) continue; //设置规则不需要ID为0的数据
					data.Txt = tab.GetValue(i, "Txt", null);
					data.Link = tab.GetValue(i, "Link", null);
					data.Voice = tab.GetValue(i, "Voice", null);
					data.Pic = tab.GetValue(i, "Pic", null);
					mapMiniHelps[data.ID] = data;
				}
				catch (Exception e)
				{
					KLog.Err("Settings/Ui/MiniHelp.txt\nROW:" + i.ToString() + "\n" + e.ToString());
				}
			}
		}
		public List<UIHelpDef> GetHelpChildren(string name)
		{
			List<UIHelpDef> data = new List<UIHelpDef>();

			foreach (var kv in mapHelpData)
			{
				// Children are found by a linear scan for every entry whose Root equals name; an
				// empty list means there are none.
				if (kv.Value.Root == name) data.Add(kv.Value);
			}
			return data;
		}
		public UIHelpDef GetHelpDef(string name)
		{
			UIHelpDef data = null;
			mapHelpData.TryGetValue(name, out data);
			return data;
		}

		public string GetUnLockDesc(int old, int now)
		{
			string str = null;
			foreach (var kv in MainMenuListDatas)
			{
				foreach (var v in kv.Value)
				{
					foreach (var n in v.Value)
					{
						// Lists entries with Unlock in the range (old, now] and UnLockShow set;
						// for example, old 2 and now 4 pick Unlock 3 and 4 but not 2.
						if (now >= n.Unlock && old < n.Unlock && n.UnLockShow)
						{
							string name = n.Display;
							// Build entries without a Display fall back to the building def's
							// ThingName.
							if (n.CMDType == "Build" && string.IsNullOrEmpty(name))
								name = ThingMgr.Instance.GetDef(g_emThingType.Building, n.ObjName).ThingName;

							str += string.Format(TFMgr.Get("[color=#D06508][{0}][/color]已解锁\n"), name);
						}
					}
				}
			}
			// Null when nothing unlocked in the range.
			return str;
		}


		public void ChangeMode(g_emUILogicMode mode, UIMainMenuListDef_Data data = null, bool haveshift = false, params object[] objs)
		{
			// The old mode is left before Mode changes; no leave call is made while Mode is None.
			if (Mode != g_emUILogicMode.None)
				m_mapModes[(int)Mode].OnModeLeave();
			this.Mode = mode;
			GException.G_Assert(m_mapModes.ContainsKey((int)mode), null);
			
			// A null data or an empty Icon clears the mouse icon; the mode's stored icon is set
			// only when an icon is given.
			if (data == null || string.IsNullOrEmpty(data.Icon))
				RenderPool.Instance.SetMouseIcon(null);
			else 
			{
				RenderPool.Instance.SetMouseIcon(data.Icon);
				m_mapModes[(int)Mode].icon = data.Icon;
			}
			// HaveShift is set before OnModeEnter so the mode sees it while entering.
			m_mapModes[(int)Mode].HaveShift = haveshift;
			m_mapModes[(int)Mode].OnModeEnter(objs);
		}
		public UILogicModeBase GetCurMode()
		{
			return m_mapModes[(int)Mode];
		}

		public bool CheckBuildKindUnlock(string listkind, string listType)
		{
			Dictionary<string, List<UIMainMenuListDef_Data>> datas = null;
			MainMenuListDatas.TryGetValue(listkind, out datas);
			if (datas == null) return false;


			List<UIMainMenuListDef_Data> bnts = null;
			if (!datas.TryGetValue(listType, out bnts)) return false;


			foreach (var v in bnts)
			{
				// Returns true at the first entry whose Unlock is within the school's UnLockLevel.
				// A Build entry also needs AutoUnLock > 0 or a place in the building unlock list.
				// A missing kind or type gives false.
				if (v.Unlock <= SchoolMgr.Instance.UnLockLevel)
				{
					if (v.CMDType == "Build")
					{
						ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Building, v.ObjName);
						if (def.Building.AutoUnLock > 0 || SchoolMgr.Instance.IsBuildingInUnLockList(v.ObjName))
						{
							return true;
						}
					}
					else
						return true;
				}
			}
			return false;
		}

		public override void Step(float dt)
		{
			// Skipped until Init has run and the world layer exists.
			if (!inited || UI_WorldLayer.Instance == null)
			{
				return;
			}

			// The global mode steps before the active mode, and both get the grid key under the
			// mouse.
			m_Global.OnModeStep(UI_WorldLayer.Instance.MouseGridKey, dt);
			m_mapModes[(int)Mode].OnModeStep(UI_WorldLayer.Instance.MouseGridKey, dt);
		}

		public void OnMapClick(Vector3 pos, int key, int bnt)
		{
			if (NoClick)
				return;
			m_Global.OnClickMap(pos, key, bnt);
			m_mapModes[(int)Mode].OnClickMap(pos, key, bnt);
			// Click, drag begin and drag end are recorded for replay; drag moves, updates and
			// scrolls are not.
			ReplayMgr.Instance.RecordCMD(new ReplayCommandMouseOnMap(g_emMouseOnMap.OnMapClick, pos, key, bnt));
		}
		public void OnUpdate(float dt)
		{
			m_Global.OnUpdate(UI_WorldLayer.Instance.MouseGridKey, dt);
			m_mapModes[(int)Mode].OnUpdate(UI_WorldLayer.Instance.MouseGridKey, dt);
		}
		public void OnMapDragBegin(Vector3 pos, int key, int bnt)
		{
			draging = true;
			m_Global.OnDragBegin(pos, key, bnt);
			m_mapModes[(int)Mode].OnDragBegin(pos, key, bnt);
			ReplayMgr.Instance.RecordCMD(new ReplayCommandMouseOnMap(g_emMouseOnMap.OnMapDragBegin, pos, key, bnt));
		}
		public void OnMapDraging(Vector3 pos, int key, int bnt)
		{
			m_Global.OnDraging(pos, key, bnt);
            if(draging) m_mapModes[(int)Mode].OnDraging(pos, key, bnt);
		}
		public void OnMapDragEnd(Vector3 pos, int key, int bnt)
		{
			m_Global.OnDragEnd(pos, key, bnt);
			if(draging)
				m_mapModes[(int)Mode].OnDragEnd(pos, key, bnt);
			// Cleared after the end is delivered, so a drag end with no preceding begin skips the
			// active mode.
			draging = false;
			ReplayMgr.Instance.RecordCMD(new ReplayCommandMouseOnMap(g_emMouseOnMap.OnMapDragEnd, pos, key, bnt));
		}

		public void OnScroll(Vector2 offset)
		{
			m_Global.OnScroll(offset);
			m_mapModes[(int)Mode].OnScroll(offset);
		}

	} //class
} //namespace
