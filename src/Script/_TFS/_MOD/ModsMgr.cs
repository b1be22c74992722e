/*
 * Finds mods as subfolders of the game's Mods folder that hold an Info.json, and layers their
 * files over the game's own data. Init reads each Info.json into a ModData, orders mods by Sort
 * and loads the UI packages of active mods. GetPath is the shared step behind every loader: the
 * game's own path comes first, then each enabled, version-compatible mod's copy of the same
 * relative path. The loaders walk that list, handing each parsed file to a callback with a flag of
 * 0 for game data or the mod's Flag. The Language variants try a translated path first and fall
 * back to the default one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine;
using FairyGUI;
using Newtonsoft.Json;
using XiaWorld;
using Random = UnityEngine.Random;

public class ModsMgr
{
    /// <summary>
    /// Single shared instance; the loaders call Init through GetPath, so mods are scanned before
    /// first use.
    /// </summary>
    public static ModsMgr Instance = new ModsMgr();
    
    /// <summary>
    /// Set before scanning, so later Init calls never rescan, even if the first scan found nothing.
    /// </summary>
    private bool inited;
    /// <summary>
    /// Keyed by each mod's Name and filled by Init in ascending Sort order.
    /// </summary>
    private Dictionary<string, ModData> Mods = new Dictionary<string, ModData>();

    /// <summary>
    /// Filled from a mod's Info.json; Init then overwrites Path with the mod's folder and Flag with
    /// the hash of Name, and copies Name into DisplayName when that is empty.
    /// </summary>
    public class ModData
    {
        public string Name;
        public string DisplayName;
        public bool Enable;
        public float GameVersion;
        public float Version;
        public string Desc;
        public string Author;
        public string Path;
        public int Sort;
        public string UIPackage;
        public int Flag;

        /// <summary>
        /// Parses Application.version on every read, so a version string that is not a float makes
        /// this throw.
        /// </summary>
        public bool IsActive
        {
            get { return Enable && GameVersion <= float.Parse(Application.version); }
        }
    }

    public void Init()
    {
        if (inited) return;
        Mods.Clear();
        inited = true;
        var basepath = GFileUtil.LocateFile("Mods");
        var dir = new DirectoryInfo(basepath);
        var dirinfos = dir.GetDirectories();
        var tmp = new Dictionary<string, ModData>();
        // A folder without Info.json, with JSON that fails to parse, or with an empty Name is
        // skipped; for duplicate Names the first folder enumerated wins.
        foreach (var item in dirinfos)
        {
            var infofile = item + "/" + "Info.json";
            if (!File.Exists(infofile)) continue;
            ModData moddata = null;
            try
            {
                moddata = JsonConvert.DeserializeObject<ModData>(GFileUtil.ReadTXT(infofile, true));
            }
            catch (Exception e)
            {
                KLog.Err(e.ToString());
                continue;
            }
            if (moddata != null && !string.IsNullOrEmpty(moddata.Name))
            {
                KLog.Dbg("Find Mod:{0}", moddata.Name);
                moddata.Path = item.FullName;
                if (string.IsNullOrEmpty(moddata.DisplayName)) moddata.DisplayName = moddata.Name;
                // Flag tags data loaded from this mod in the loader callbacks; game data gets 0.
                moddata.Flag = moddata.Name.GetHashCode();
                if (!tmp.ContainsKey(moddata.Name)) tmp.Add(moddata.Name, moddata);
            }
        }
        var o = from d in tmp orderby d.Value.Sort ascending select d;
        foreach (var keyValuePair in o)
        {
            Mods.Add(keyValuePair.Key, keyValuePair.Value);
            if (keyValuePair.Value.IsActive && !string.IsNullOrEmpty(keyValuePair.Value.UIPackage))
            {
                // UIPackage may list several packages separated by commas, each resolved inside
                // the mod's folder.
                var uil = keyValuePair.Value.UIPackage.Split(',');
                foreach (var ui in uil)
                {
                    LoadUIPackage(ui, keyValuePair.Value.Path);
                }
            }
        }
    }

    public void ShowMsg()
    {
        // msg starts as null; appending to it still yields text, and the window opens only if at
        // least one mod passed the check.
        string msg = null;
        bool hasmod = false;
        float gameversion = float.Parse(Application.version);
        foreach (KeyValuePair<string, ModData> keyValuePair in Mods)
        {
            if (keyValuePair.Value.Enable && keyValuePair.Value.GameVersion <= gameversion)
            {
                msg += string.Format("\n{0} v{1:F2} By:{2}", keyValuePair.Value.DisplayName, keyValuePair.Value.Version,
                    keyValuePair.Value.Author);
                hasmod = true;
            }
        }
        if (hasmod)
        {
            Wnd_Message.Show(TFMgr.Get("已激活MOD:") + msg, 1);
        }
    }

    public struct PathData
    {
        public string path;
        public string mod;
    }

    /// <summary>
    /// The list is searched front to back by callers that merge data and back to front by callers
    /// that want one file. Later entries therefore take priority, with the game's own path lowest.
    /// With check false, mod paths are added even if no such folder exists; file lookups need this.
    /// With checkv false the version limit becomes 0, so only mods whose GameVersion is at most 0
    /// pass.
    /// </summary>
    public List<PathData> GetPath(String localpath,bool check=true,bool checkv=true)
    {
        Init();
        List<PathData> list = new List<PathData>();
        list.Add(new PathData() { path = GFileUtil.LocateFile(localpath),mod = null});
        var gameversion = checkv ? float.Parse(Application.version) : 0;
        foreach (var keyValuePair in Mods)
        {
            if (keyValuePair.Value.Enable && keyValuePair.Value.GameVersion <= gameversion)
            {
                var dir = keyValuePair.Value.Path + "/"  + localpath;
                if (!check || Directory.Exists(dir))
                {
                    list.Add(new PathData(){path = dir,mod = keyValuePair.Key});
                }
                
            }
        }
        return list;
    }
    
    public String GetFilePathOnly(String localpath,bool checkv = true)
    {
        // check is false because localpath names a file, not a folder; walking back from the end
        // returns the last mod's copy first and the game's own file last.
        var pl = GetPath(localpath, false, checkv);
        for (int i = pl.Count-1; i >=0; i--)
        {
            var pd = pl[i];
            if (File.Exists(pd.path)) return pd.path;
        }

        return null;
    }

    /// <summary>
    /// Applies translated text to already loaded entries: each text whose Name is a key in data is
    /// passed with that entry to GameUlt.FillText. Texts with unknown names are ignored, and so is
    /// the flag.
    /// </summary>
    public bool DoXmlDefsLanguage<T>(string localpath, Dictionary<string, T> data) where T : class
    {
        // For "cn" no language layer is read, and false lets the Overide variants fall back to the
        // default path.
        if (TFMgr.Instance.Language == "cn") return false;
        return LoadXmlDefs<XmlTexts>(string.Format("Language/{0}/{1}", TFMgr.Instance.Language, localpath), (defs, flag) =>
        {
            if(defs==null)return;
            foreach (var txt in defs.texts)
            {
                if(txt==null)continue;
                T d = null;
                if (data.TryGetValue(txt.Name, out d)) GameUlt.FillText(d, txt);
            }
        });
    }

    public bool LoadXmlDefsLanguage<T>(string localpath, Action<T, int> cb) where T : class
    {
        if (TFMgr.Instance.Language == "cn") return false;
        return LoadXmlDefs<T>(string.Format("Language/{0}/{1}", TFMgr.Instance.Language, localpath), cb);
    }

    public bool LoadTableLanguage(string localpath, Action<KTabObject, int, string> cb,
        string pattern = "*.txt")
    {
        if (TFMgr.Instance.Language == "cn") return false;
        return LoadTable(string.Format("Language/{0}/{1}", TFMgr.Instance.Language, localpath), cb, pattern);
    }
    
    /// <summary>
    /// The language pass always uses the default "*.xml" pattern; pattern applies only to the
    /// fallback, which runs when no translated file produced defs.
    /// </summary>
    public void LoadXmlDefsLanguageOveride<T>(string localpath, Action<T,int> cb,string pattern = "*.xml")
        where T:class
    {
        if(!LoadXmlDefsLanguage<T>(localpath, cb)) LoadXmlDefs(localpath, cb,pattern);
    }

    public void LoadTableLanguageOveride(string localpath, Action<KTabObject,int,string> cb,string pattern = "*.txt")
    {
        if (!LoadTableLanguage(localpath, cb,pattern)) LoadTable(localpath,cb,pattern);
    }

    /// <summary>
    /// Falls back to the default file when the translated text is null or empty.
    /// </summary>
    public String OpenTextLanguageOveride(string localpath)
    {
        if (TFMgr.Instance.Language == "cn") return GFileUtil.ReadTXT(localpath,false);
        var txt = GFileUtil.ReadTXT(string.Format("Language/{0}/{1}", TFMgr.Instance.Language, localpath), false);
        if (string.IsNullOrEmpty(txt)) return GFileUtil.ReadTXT(localpath,false);
        return txt;
    }
    
    /// <summary>
    /// Every file matching pattern under each GetPath entry is deserialized as T, with subfolders
    /// included, and passed to cb with 0 for game files or the mod's Flag. Empty files are skipped,
    /// and a file that fails to read or parse is logged and skipped without stopping the rest.
    /// Returns true if cb ran at least once.
    /// </summary>
    public bool LoadXmlDefs<T>(string localpath, Action<T,int> cb,string pattern = "*.xml")
        where T:class
    {
        var pl = GetPath(localpath);
        var ret = false;
        foreach (var pd in pl)
        {
            String[] files = Directory.GetFiles(pd.path, pattern, SearchOption.AllDirectories);
            for (var i = 0; i < files.Length; i++)
            {
                T defs = null;
                try
                {
                    string txt = GFileUtil.ReadTXT(files[i].Replace("\\", "/"), true);
                    if(txt.Length==0) continue;
                    var xmlSerializer = new XmlSerializer(typeof(T));
                    defs = (T) xmlSerializer.Deserialize(new StringReader(txt));
                    
                }
                catch (Exception e)
                {
                    KLog.Err("Load Def Error:" + files[i]+"\n"+e.ToString());
                }
                if (defs != null)
                {
                    var flag = 0;
                    if (!string.IsNullOrEmpty(pd.mod))
                    {
                        flag = Mods[pd.mod].Flag;
                    }

                    cb(defs,flag);
                    ret = true;
                }
            }
        }
        return ret;
    }
    
    /// <summary>
    /// Parses lines in the format GetModNames writes, for example "Shown v1.50 By:abc key". The
    /// fields are ss[1] "v1.50" giving 1.5, ss[2] "By:abc" giving author "abc", and ss[3] giving
    /// the mod key. One notice is appended for each missing, inactive, version-mismatched or
    /// author-mismatched mod. Returns null for empty input or when nothing differs.
    /// </summary>
    public string CheckMods(string txt)
    {
        if (string.IsNullOrEmpty(txt)) return null;
        var strs = txt.Split('\n');
        string ret = null;
        foreach (var str in strs)
        {
            if (String.IsNullOrEmpty(str)) continue;
            var ss = str.Split(' ');

            var name = ss[0];
            string dname = string.Empty;
            float v = float.Parse(ss[1].Substring(1));
            string author = ss[2].Substring(3);
            if (ss.Length>3) dname = ss[3];
            // Argument order matters: FindMod's first parameter is the key (ss[3]) and its second
            // is the display name (ss[0]); with no fourth field the key is empty and lookup falls
            // back to DisplayName.
            var md = FindMod(dname, name);
            if (md == null)
            {
                ret += string.Format("[丢失]{0}\n", name);
            }
            else
            {
                if (!md.Enable)
                {
                    ret += string.Format("[未激活]{0}\n", name);
                }
                if (md.Version != v)
                {
                    ret += string.Format("[版本不符]{0} v{1}\n", name,v);
                }
                if (md.Author != author)
                {
                    ret += string.Format("[作者不一致]{0} v{1}\n", name,author);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Matches by key when name is given, otherwise by DisplayName; returns the first match in Mods
    /// order or null.
    /// </summary>
    private ModData FindMod(string name, string dname = null)
    {
        foreach (var kv in Mods)
        {
            if (!string.IsNullOrEmpty(name) && kv.Key == name) return kv.Value;
            if (string.IsNullOrEmpty(name) && kv.Value.DisplayName == dname) return kv.Value;
        }

        return null;
    }

    /// <summary>
    /// Passes cb every matching file path, searching subfolders, together with its mod key, which
    /// is null for the game's own files.
    /// </summary>
    public void GetFiles(string localpath, Action<String,string> cb, string pattern = "*.xml")
    {
        var pl = GetPath(localpath);
        foreach (var pd in pl)
        {
            String[] files = Directory.GetFiles(pd.path,pattern, SearchOption.AllDirectories);
            for (var i = 0; i < files.Length; i++)
            {
                cb(files[i],pd.mod);
            }
        }
    }
    
    /// <summary>
    /// Uses the default table when the language is "cn" or the translated table comes back null.
    /// </summary>
    public KTabObject OpenTableLanguageOveride(string TabFile,Encoding encoder=null)
    {
        var kto = OpenTableLanguage(TabFile, encoder);
        if (kto==null) kto=KTabReader.OpenString(GFileUtil.ReadTXT(TabFile,false),encoder);
        return kto;
    }

    public KTabObject OpenTableLanguage(string TabFile, Encoding encoder = null)
    {
        if (TFMgr.Instance.Language == "cn") return null;
        var tabFile = string.Format("Language/{0}/{1}", TFMgr.Instance.Language, TabFile);
        return KTabReader.OpenString(GFileUtil.ReadTXT(tabFile, false), encoder);
    }

    /// <summary>
    /// The loader callback builds the resource path inside the mod folder and spins until WWW
    /// finishes, so each resource loads synchronously. It returns a texture for Texture2D or
    /// Texture, a clip for AudioClip, raw bytes for TextAsset, and null for any other type.
    /// DestroyMethod.None leaves unloading of these assets to the caller.
    /// </summary>
    public void LoadUIPackage(string path, string modpath)
    {
        FairyGUI.UIPackage.AddPackage(path, (string name, string extension, Type type, out DestroyMethod destroyMethod) =>
        {
            name = modpath + "/" + name + extension;
            destroyMethod = DestroyMethod.None;
            var www = new WWW(name);
            while (!www.isDone)
            {
            }

            if (type == typeof(Texture2D))
            {
                return www.texture;
            }

            if (type == typeof(Texture))
            {
                return www.texture;
            }

            if (type == typeof(AudioClip))
            {
                return www.GetAudioClip();
            }

            if (type == typeof(TextAsset))
            {
                return www.bytes;
            }

            return null;
        });
        KLog.Dbg("Mod {0} load UIPackage {1}",modpath,path);
    }

    /// <summary>
    /// Same traversal as LoadXmlDefs, but files are parsed as UTF-8 tables, empty files are not
    /// skipped, and cb also receives the file path as Directory.GetFiles returned it.
    /// </summary>
    public bool LoadTable(string localpath, Action<KTabObject, int, string> cb,
        string pattern = "*.txt")
    {
        var ret = false;
        var pl = GetPath(localpath);
        foreach (var pd in pl)
        {
            String[] files = Directory.GetFiles(pd.path, pattern, SearchOption.AllDirectories);
            for (var i = 0; i < files.Length; i++)
            {
                string oldpath = files[i];

                KTabObject kto = null;
                try
                {
                    string txt = GFileUtil.ReadTXT(files[i].Replace("\\", "/"), true);
                    kto = KTabReader.OpenString(txt, Encoding.UTF8);
                }
                catch (Exception e)
                {
                    KLog.Err("Load Def Error:" + files[i] + "\n" + e.ToString());
                }

                if (kto != null)
                {
                    var flag = 0;
                    if (!string.IsNullOrEmpty(pd.mod))
                    {
                        flag = Mods[pd.mod].Flag;
                    }

                    cb(kto, flag, oldpath);
                    ret = true;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Mods come before the game's own copy because the list is walked from its end; returns null
    /// when no copy exists.
    /// </summary>
    public Texture2D LoadTexture2D(string localpath)
    {
        var pl = GetPath("Resources/" + localpath,false);
        for (int i = pl.Count-1; i >=0; i--)
        {
            var pd = pl[i];
            if (File.Exists(pd.path)) return LoadTextureByIO(pd.path);
        }

        return null;
    }
    
    /// <summary>
    /// Unlike LoadTexture2D, returns only a path found in a mod, or null.
    /// </summary>
    public String GetFilePathExiset(string localpath)
    {
        var pl = GetPath("Resources/" + localpath,false);
        for (int i = pl.Count-1; i >0; i--)//>0是为了跳过大本体
        {
            var pd = pl[i];
            if (File.Exists(pd.path)) return pd.path;
        }

        return null;
    }

    /// <summary>
    /// Waits for the WWW load in a busy loop; on error the message goes to the Unity log and null
    /// is returned.
    /// </summary>
    private Texture2D LoadTextureByIO(string path)
    {
        using (WWW www = new WWW(path))
        {
            while (!www.isDone)
            {
            }

            if (www.error == null)
            {
                return www.texture;
            }
            else
            {
                Debug.Log(www.error);
            }
        }

        return null;
    }

    /// <summary>
    /// Each line is "DisplayName vVersion By:Author Name", the format CheckMods parses; returns
    /// null when no mod is enabled and compatible.
    /// </summary>
    public string GetModNames()
    {
        string msg = null;
        float gameversion = float.Parse(Application.version);
        foreach (var keyValuePair in Mods)
        {
            if (keyValuePair.Value.Enable && keyValuePair.Value.GameVersion <= gameversion)
            {
                msg += string.Format("\n{0} v{1:F2} By:{2} {3}", keyValuePair.Value.DisplayName,
                    keyValuePair.Value.Version,
                    keyValuePair.Value.Author, keyValuePair.Value.Name);
            }
        }

        return msg;
    }
}
