/*
 * Loads achievement definitions from a tab-separated settings table and overlays translated names
 * and descriptions from mods. It keeps unlock flags and event counters in persisted global data,
 * under "Achievement_ID_<id>" and "A_<kind>" keys. AddCount adds to a counter and passes the new
 * total to CheckAchievement. That method scans the locked entries of the matching kind and calls
 * UnLockAchievement, which saves the flag, shows a popup and forwards the unlock to Steam or to
 * Rail (WeGame). Init must run before any check, because every method walks the Achievements
 * dictionary, and ClearAll deletes the persisted keys and then reruns Init.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using XLua;

namespace XiaWorld
{
	public class AchievementMgr
	{
		public class AchievementData
		{
			public int ID;
			public string Name;
			public string SteamID;
			public g_emAchievementCountKind Event;
			public float fParam;
			public string sParam;
			public string Desc;
			public string Icon;
			public bool UnLock;
			public bool HardCore;
			public bool Hide;
		}


		/// <summary>
		/// Keyed by achievement ID and filled by Init, which clears it first.
		/// </summary>
		public Dictionary<int,AchievementData> Achievements = new Dictionary<int, AchievementData>();
		public AchievementMgr()
		{
		}
		public void Init(){
			Achievements.Clear();
			string path = GFileUtil.LocateFile("Settings/World/Achievement.txt");
			string content = GFileUtil.ReadTXT(path.Replace("\\", "/"));
			var tab = KTabReader.OpenString(content, Encoding.UTF8);
			// Data rows start at row 3, and rows whose ID is zero or negative are skipped; a
			// repeated ID makes Dictionary.Add throw, which stops the load.
			for (int i = 3; i <= tab.Row; i++)
			{
				var id = tab.GetValue<int>(i, "ID");
				if(id <= 0)
					continue;
				var data = new AchievementData();
				data.ID = id;
				data.Name = tab.GetValue<string>(i, "Name");
				data.SteamID = tab.GetValue<string>(i,"SteamID");
				data.fParam = tab.GetValue<float>(i,"fParam");
				data.sParam = tab.GetValue<string>(i,"sParam");
				data.Event = tab.GetValue<g_emAchievementCountKind>(i,"Event");
				data.Desc = tab.GetValue<string>(i,"Desc");
				data.Icon = tab.GetValue<string>(i, "Icon");
				data.Hide = tab.GetValue<int>(i, "Hide") > 0;
				data.HardCore = tab.GetValue<int>(i, "HardCore") > 0;
				// Unlock state comes from the persisted global flag, not from the table.
				data.UnLock = IsUnLockAchievement(id);
				Achievements.Add(id,data);
			}

			// The mod language table only replaces Name and Desc of IDs already loaded; other IDs
			// are ignored, and a row that throws is logged and skipped.
			var mods = ModsMgr.Instance.OpenTableLanguage("Settings/World/Achievement.txt");
			if(mods != null)
			{
				for (int i = 3; i <= mods.Row; i++)
				{
					try{
						var id = mods.GetValue<int>(i, "ID",0);
						if(id == 0)
							continue;
						AchievementData d = null;
						if(Achievements.TryGetValue(id,out d))
						{
							d.Name = mods.GetValue<string>(i, "Name",d.Name);
							d.Desc = mods.GetValue<string>(i,"Desc",d.Desc);
						}
					}catch(Exception e)
					{
						KLog.Err("Settings/World/Achievement.txt" + "\nROW:" + i + "\n" + e);
					}
				}
			}

			// Under WeGame this registers a callback that later overwrites UnLock with the
			// platform's state.
			GetAchievements();
		}

		public AchievementData GetAchievementData(int id)
		{
			AchievementData dat = null;
			Achievements.TryGetValue(id,out dat);
			return dat;
		}
		
		/// <summary>
		/// Runs only in HardCore mode or on a test map. When fParam is above 0, fV must be at least
		/// fParam, or exactly equal when eq is set. When sParam is set, sV must be one of its
		/// '|'-separated values. For example, with fParam 10 and fV 12 the entry passes, but with
		/// eq true it fails.
		/// </summary>
		public void CheckAchievement(g_emAchievementCountKind kind,float fV = 0 , string sV = null , bool eq = false)
		{
			if(World.Instance == null || (World.Instance.GameMode != g_emGameMode.HardCore && !GameMain.Instance.TestMap)) 
				return;
			
			List<string> OParams = new List<string>();
			foreach(var item in Achievements)
			{
				if(item.Value.UnLock)
					continue;
				if(item.Value.Event != kind)
					continue;
				bool checkp = true;
				if(item.Value.fParam > 0)
				{
					if(eq && fV != item.Value.fParam)
						checkp = false;
					if(fV < item.Value.fParam)
						checkp = false;
				}
				if(!string.IsNullOrEmpty(item.Value.sParam))
				{
					OParams = new List<string>(item.Value.sParam.Split('|'));
					if(!OParams.Contains(sV))
						checkp = false;
				}

				if(checkp)
					UnLockAchievement(item.Key);
			}
		}

		/// <summary>
		/// Counts only in HardCore mode, since the test map is not accepted here, and zero is
		/// ignored; a stored 4 plus v 1 saves 5 and checks with 5.
		/// </summary>
		public void AddCount(g_emAchievementCountKind kind , float v = 1)
		{
			if(World.Instance == null || (World.Instance.GameMode != g_emGameMode.HardCore))
				return;
			if(v == 0) return;
			string key = "A_" + kind.ToString();
			float c = GlobleDataMgr.Instance.GetFloat(key,0);
			GlobleDataMgr.Instance.SetFloat(key,c + v);

			CheckAchievement(kind,(c+v));
		}

		/// <summary>
		/// Returns 0 for a kind that has never been counted.
		/// </summary>
		public float GetCount(g_emAchievementCountKind kind)
		{
			string key = "A_" + kind.ToString();
			var c = GlobleDataMgr.Instance.GetFloat(key,0);
			return c;
		}

		/// <summary>
		/// Replays every locally unlocked achievement that has a Steam ID to Steam, then sets
		/// FixSteamA so this happens once; if Steam is not initialized, the flag stays unset.
		/// </summary>
		public void FixSteamAchievment()
		{
			if(GlobleDataMgr.Instance.FixSteamA)
				return;
			if(GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
			{
				foreach(var d in Achievements)
				{
					if(d.Value.UnLock && !string.IsNullOrEmpty(d.Value.SteamID))
						SteamManager.Instance.UnlockAchievement(d.Value.SteamID);
				}	
				GlobleDataMgr.Instance.FixSteamA = true;
			}
		}

		/// <summary>
		/// id should be a loaded ID, because GetAchievementData returns null for unknown ones. The
		/// flag is saved and the entry marked unlocked before the popup and the platform call.
		/// Entries marked HardCore also need HardCore mode or a test map.
		/// </summary>
		public void UnLockAchievement(int id)
		{
			if(World.Instance == null)
				return;
			var ac = GetAchievementData(id);
			if(ac.HardCore && World.Instance.GameMode != g_emGameMode.HardCore && !GameMain.Instance.TestMap) 
				return;
			if(IsUnLockAchievement(id))
				return;
			var str = "Achievement_ID_" + id;
			GlobleDataMgr.Instance.SetInt(str,1);
			Achievements[id].UnLock = true;
			Wnd_AchievementShow.AchievementShow(id);
			if(GameWatch.Instance.gmod == GameWatch.GMode.ST && !string.IsNullOrEmpty(ac.SteamID))
			{
				if(SteamManager.Initialized)
					SteamManager.Instance.UnlockAchievement(ac.SteamID);
			}else if(GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
			{
				RailManager.Instance.UnlockAchievement(id.ToString());
			}
			KLog.Dbg("UnLockAchievement " + id);
		}

		/// <summary>
		/// An ID counts as unlocked only when its stored int equals 1.
		/// </summary>
		public bool IsUnLockAchievement(int id)
		{
			var str = "Achievement_ID_" + id;
			return GlobleDataMgr.Instance.GetInt(str) == 1;
		}

		/// <summary>
		/// Counter keys run from _CountBegin up to but not including _CountEnd. After the deletions
		/// the data is saved, and Init reloads the table so every UnLock is recomputed as false.
		/// </summary>
		public void ClearAll()
		{
			//clear event count
			for(g_emAchievementCountKind kind = g_emAchievementCountKind._CountBegin ; kind < g_emAchievementCountKind._CountEnd ; kind++)
			{
				string key = "A_" + kind.ToString();
				
				GlobleDataMgr.Instance.DeleteKey(key);
			}
			//clear all reward
			foreach(var item in Achievements)
			{
				var str = "Achievement_ID_" + item.Key;
				GlobleDataMgr.Instance.DeleteKey(str);
			}

			if(GameWatch.Instance.gmod == GameWatch.GMode.WG && SteamManager.Initialized)
			{
				SteamManager.Instance.CleanAllAchievement();
			}
			if(GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
			{
			}
			GlobleDataMgr.SaveData();

			Init();
		}
		/// <summary>
		/// On a successful Rail result, each in-memory UnLock is replaced with the platform's
		/// answer; the global flags are not written.
		/// </summary>
		public void OnAchievementPlayerAchievementReceived(rail.RAILEventID id, rail.EventBase data )
		{
			if(data.result != rail.RailResult.kSuccess)
				return;
			//wegame
			foreach(var item in Achievements)
			{
				item.Value.UnLock = RailManager.Instance.CheckAchievement(item.Key.ToString());
			}
		}

		public void GetAchievements()
		{
			if(GameWatch.Instance.gmod == GameWatch.GMode.ST && SteamManager.Initialized)
			{
			}
			if(GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
			{
				RailManager.Instance.RegisterCallback(rail.RAILEventID.kRailEventAchievementPlayerAchievementReceived, OnAchievementPlayerAchievementReceived);
				RailManager.Instance.UpdateAchievement();
			}
		}
	}
}
