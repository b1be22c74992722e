/*
 * Keeps game data that lasts across single saves in one static instance: keyed numbers and
 * strings, first-seen foods, seen help tips, NPC events, past player schools, and save-id
 * bookkeeping. LoadData builds that instance at startup. It either migrates an older plaintext
 * file or decrypts the encrypted save, and it discards the data when the stored user key does not
 * match the current one. Most mutators set the unserialized modifier flag, and SaveData writes the
 * whole object as encrypted JSON only while that flag is set. Instance is assigned only in
 * LoadData, so LoadData must run before any other member is used.
 */
using Assets.USecurity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class GlobleDataMgr : IManagerModule
    {
        /// <summary>
        /// Dirty flag. The class is opt-in for serialization, so this field is never saved and is
        /// false after deserializing unless LoadData sets it. SaveData does nothing while it is
        /// false.
        /// </summary>
        private bool modifier;

        /// <summary>
        /// Last auto-save slot handed out, cycling from 1 to 5; 0 means none has been handed out
        /// yet.
        /// </summary>
        [JsonProperty]
        public int AutoSave;

        [JsonProperty]
        public int NewCount;

        [JsonProperty]
        public Dictionary<string, SchoolData> PlayerSchools = new Dictionary<string, SchoolData>();

        [JsonProperty]
        public List<NpcData> NpcDatas = new List<NpcData>();

        [JsonProperty]
        public List<string> NewFood = new List<string>();

        /// <summary>
        /// Overwritten with GetUserKey just before each write and compared again on load.
        /// </summary>
        [JsonProperty]
        public string UserKey;

        [JsonProperty]
        private List<int> MiniHelp = new List<int>();

        /// <summary>
        /// Last id returned by GetSaveID; the next call always returns a larger one.
        /// </summary>
        [JsonProperty]
        public int SaveID;

        [JsonProperty]
        public Dictionary<string, float> Datas = new Dictionary<string, float>();

        [JsonProperty]
        public Dictionary<string, string> Datas_S = new Dictionary<string, string>();

        /// <summary>
        /// Values keyed by save id, recorded only in HardCore mode; GetSaveID skips any id already
        /// present here.
        /// </summary>
        [JsonProperty]
        public Dictionary<int, float> SaveT = new Dictionary<int, float>();

        [JsonProperty]
        public bool FixSteamA;

        public static GlobleDataMgr Instance
        {
            get;
            private set;
        }

        public override void Init()
        {
        }

        public override void Destroy()
        {
        }

        /// <summary>
        /// Ignored outside HardCore mode and for ids of zero or below; a repeated id overwrites its
        /// earlier value.
        /// </summary>
        public void SetSaveTime(int id, float tol)
        {
            if (World.Instance.GameMode != g_emGameMode.HardCore)
            {
                return;
            }
            if (id <= 0)
            {
                return;
            }
            if (SaveT == null)
            {
                SaveT = new Dictionary<int, float>();
            }
            SaveT[id] = tol;
            modifier = true;
        }

        /// <summary>
        /// Fails only when the remote "HackCheck" switch is on, the game is in HardCore mode, and
        /// the world's user id differs from GetUserKey; any other combination counts as valid.
        /// </summary>
        public bool CheckSaveVaild()
        {
            if (!RemoteSettings.GetBool("HackCheck"))
            {
                return true;
            }
            if (World.Instance.GameMode != g_emGameMode.HardCore)
            {
                return true;
            }
            if (World.Instance.UserID != GetUserKey())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds without checking for duplicates, so an id may appear twice; CheckMiniHelp only
        /// tests presence.
        /// </summary>
        public void SetMiniHelp(int id)
        {
            if (MiniHelp == null)
            {
                MiniHelp = new List<int>();
            }
            MiniHelp.Add(id);
            modifier = true;
        }

        public void ClearMiniHelp()
        {
            MiniHelp.Clear();
        }

        public bool CheckMiniHelp(int id)
        {
            if (MiniHelp == null)
            {
                return false;
            }
            return MiniHelp.Contains(id);
        }

        public void CleanFood()
        {
            if (NewFood != null)
            {
                NewFood.Clear();
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the name is already listed, so each food is
        /// recorded once.
        /// </summary>
        public bool AddNewFood(string name)
        {
            if (NewFood == null)
            {
                NewFood = new List<string>();
            }
            if (NewFood.Contains(name))
            {
                return false;
            }
            NewFood.Add(name);
            modifier = true;
            return true;
        }

        /// <summary>
        /// Increments first, then steps past ids already used in SaveT. For example, with SaveID 3
        /// and SaveT holding 4 and 5, the result is 6.
        /// </summary>
        public int GetSaveID()
        {
            SaveID++;
            while (SaveT != null && SaveT.ContainsKey(SaveID))
            {
                SaveID++;
            }
            modifier = true;
            return SaveID;
        }

        /// <summary>
        /// Cycles through slots 1 to 5: with AutoSave at 5 it becomes 6, wraps to 1, and 1 is
        /// returned.
        /// </summary>
        public int GetAutoSaveIndex()
        {
            AutoSave++;
            if (AutoSave > 5)
            {
                AutoSave = 1;
            }
            modifier = true;
            return AutoSave;
        }

        /// <summary>
        /// Computes the same next slot as GetAutoSaveIndex without storing it, so it can preview
        /// the slot the next call will take.
        /// </summary>
        public int GetAutoSaveIndexNoAdd()
        {
            int num = AutoSave + 1;
            if (num > 5)
            {
                num = 1;
            }
            return num;
        }

        /// <summary>
        /// Stores only the NPC's name, age and the event kind, so the record does not depend on the
        /// Npc object afterwards.
        /// </summary>
        public void AddNpcData(Npc npc, NpcDataEvent kind)
        {
            NpcDatas.Add(new NpcData
            {
                name = npc.PropertyMgr.Name,
                age = npc.Age,
                type = kind
            });
            modifier = true;
        }

        /// <summary>
        /// Snapshots the current school from SchoolMgr, keyed by its prefix, so a school with the
        /// same prefix replaces the earlier entry.
        /// </summary>
        public void AddPlayerSchool()
        {
            if (PlayerSchools == null)
            {
                PlayerSchools = new Dictionary<string, SchoolData>();
            }
            SchoolData schoolData = new SchoolData();
            schoolData.Name = SchoolMgr.Instance.Name;
            schoolData.GMaster = SchoolMgr.Instance.GrandMaster;
            schoolData.Level = SchoolMgr.Instance.Level;
            schoolData.Rank = SchoolMgr.Instance.PrestigeRank;
            // Random base plus twice the school level; for example, a random 5 at level 3 gives 5
            // + 6 = 11.
            schoolData.GLevel = World.RandomRange(4, 8) + (int)SchoolMgr.Instance.Level * 2;
            PlayerSchools[SchoolMgr.Instance.Prefix] = schoolData;
            modifier = true;
        }

        /// <summary>
        /// Integers share the float dictionary with SetFloat, so a key holds one number whichever
        /// setter last wrote it.
        /// </summary>
        public void SetInt(string k, int v)
        {
            if (Datas.ContainsKey(k))
            {
                Datas[k] = v;
            }
            else
            {
                Datas.Add(k, v);
            }
            modifier = true;
        }

        /// <summary>
        /// Truncates the stored float toward zero, so a value of 2.7 written by SetFloat reads back
        /// as 2.
        /// </summary>
        public int GetInt(string k, int d = 0)
        {
            float value = 0f;
            if (!Datas.TryGetValue(k, out value))
            {
                return d;
            }
            return (int)value;
        }

        public void SetFloat(string k, float v)
        {
            if (Datas.ContainsKey(k))
            {
                Datas[k] = v;
            }
            else
            {
                Datas.Add(k, v);
            }
            modifier = true;
        }

        public float GetFloat(string k, float d = 0f)
        {
            float value = 0f;
            if (!Datas.TryGetValue(k, out value))
            {
                return d;
            }
            return value;
        }

        public void SetString(string k, string v)
        {
            if (Datas_S.ContainsKey(k))
            {
                Datas_S[k] = v;
            }
            else
            {
                Datas_S.Add(k, v);
            }
            modifier = true;
        }

        public string GetString(string k, string d = null)
        {
            string value = null;
            if (!Datas_S.TryGetValue(k, out value))
            {
                return d;
            }
            return value;
        }

        /// <summary>
        /// Removes the key from both the numeric and the string store; a missing key leaves both
        /// unchanged.
        /// </summary>
        public void DeleteKey(string key)
        {
            Datas_S.Remove(key);
            Datas.Remove(key);
            modifier = true;
        }

        /// <summary>
        /// Empties both keyed stores completely, whatever key is passed.
        /// </summary>
        public void RemoveAll(string key)
        {
            Datas_S.Clear();
            Datas.Clear();
            modifier = true;
        }

        public static void SaveData()
        {
            if (!Instance.modifier)
            {
                return;
            }
            // The flag is cleared before writing, so if serialization fails nothing is written and
            // no retry happens until another change sets the flag.
            Instance.modifier = false;
            Directory.CreateDirectory(GFileUtil.LocateFile("/saves"));
            string path = GFileUtil.LocateFile(string.Format("/saves/{0}.gsave", filename));
            string value = string.Empty;
            try
            {
                Instance.UserKey = Instance.GetUserKey();
                // DefaultValueHandling.Ignore leaves out zero, false and null fields. On load
                // those fields keep their constructor defaults, including the empty collections.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    DefaultValueHandling = DefaultValueHandling.Ignore
                };
                value = JsonConvert.SerializeObject(Instance, settings);
            }
            catch (Exception ex)
            {
                KLog.Log(KLogLevel.Error, ex.ToString());
            }
            // An empty result means serialization failed, so the existing file is left untouched.
            if (!string.IsNullOrEmpty(value))
            {
                StreamWriter streamWriter = new StreamWriter(path);
                value = AES.Encrypt(value, "AES_KEY_PLACEHOLDER");
                streamWriter.Write(value);
                streamWriter.Close();
            }
        }

        public static void LoadData()
        {
            // Older plaintext file. When it exists it takes priority over the encrypted save and
            // is migrated.
            string path = GFileUtil.LocateFile(string.Format("/saves/{0}.data", "GlobleData"));
            GlobleDataMgr globleDataMgr = null;
            if (File.Exists(path))
            {
                StreamReader streamReader = new StreamReader(path);
                try
                {
                    string value = streamReader.ReadToEnd();
                    JsonSerializerSettings settings = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                        DefaultValueHandling = DefaultValueHandling.Ignore
                    };
                    globleDataMgr = JsonConvert.DeserializeObject<GlobleDataMgr>(value, settings);
                    streamReader.Close();
                    streamReader.Dispose();
                    // The old file is deleted and its keyed stores are reset before the data
                    // becomes Instance. The flag is set so that the SaveData call below rewrites
                    // the data as the encrypted save.
                    File.Delete(path);
                    globleDataMgr.Datas = new Dictionary<string, float>();
                    globleDataMgr.Datas_S = new Dictionary<string, string>();
                    globleDataMgr.modifier = true;
                    Instance = globleDataMgr;
                    // SaveData sets UserKey to GetUserKey before writing, so the user-key check
                    // further down passes for migrated data.
                    SaveData();
                }
                catch (Exception ex)
                {
                    KLog.Log(KLogLevel.Error, ex.ToString());
                    streamReader.Close();
                    streamReader.Dispose();
                }
            }
            else
            {
                // Normal path: the encrypted file is decrypted with the same key SaveData uses
                // before parsing. A read or parse error is logged and leaves the result null.
                path = GFileUtil.LocateFile(string.Format("/saves/{0}.gsave", filename));
                if (File.Exists(path))
                {
                    StreamReader streamReader2 = new StreamReader(path);
                    try
                    {
                        string text = streamReader2.ReadToEnd();
                        text = AES.Decrypt2Str(text, "AES_KEY_PLACEHOLDER");
                        JsonSerializerSettings settings2 = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                            DefaultValueHandling = DefaultValueHandling.Ignore
                        };
                        globleDataMgr = JsonConvert.DeserializeObject<GlobleDataMgr>(text, settings2);
                        streamReader2.Close();
                        streamReader2.Dispose();
                    }
                    catch (Exception ex2)
                    {
                        KLog.Log(KLogLevel.Error, ex2.ToString());
                        streamReader2.Close();
                        streamReader2.Dispose();
                    }
                }
            }
            if (globleDataMgr != null)
            {
                // Saved data with a non-empty key belonging to another user is dropped for a fresh
                // instance. Data with no stored key is kept.
                if (!string.IsNullOrEmpty(globleDataMgr.UserKey) && globleDataMgr.UserKey != globleDataMgr.GetUserKey())
                {
                    Instance = new GlobleDataMgr();
                    Instance.modifier = true;
                }
                else
                {
                    Instance = globleDataMgr;
                }
            }
            else
            {
                // A missing or unreadable file also yields a fresh instance, marked dirty so the
                // next SaveData call creates the file.
                Instance = new GlobleDataMgr();
                Instance.modifier = true;
            }
        }

        /// <summary>
        /// Base name of the encrypted file that both SaveData and LoadData use under /saves.
        /// </summary>
        private static string filename = "GlobalData";

        public enum NpcDataEvent
        {
            None = 0,
            Kill,
            Help
        }

        /// <summary>
        /// One entry of NpcDatas, as built by AddNpcData.
        /// </summary>
        public class NpcData
        {
            public string name;
            public float age;
            public NpcDataEvent type;
        }
    }
}
