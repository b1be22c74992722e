/*
 * Turns game-relative paths into absolute ones and reads text or bytes from them, returning null
 * when the file is missing. Save paths go under the writable directory, and all other relative
 * paths go under the data directory.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace XiaWorld
{
    //游戏文件定位：配置在数据目录(Application.dataPath)下，存档在可写目录(Application.persistentDataPath)下
    public static class GFileUtil
    {
        public static string LocateFile(string path)
        {
            // Backslashes become slashes and leading slashes are trimmed, so "/saves/bugs" and
            // "saves\bugs" both resolve under persistentDataPath.
            string p = path.Replace('\\', '/');
            string rel = p.TrimStart('/');
            // The saves check comes before the rooted test because "/saves/..." is itself a rooted
            // path.
            if (rel == "saves" || rel.StartsWith("saves/"))
            {
                return Path.GetFullPath(Path.Combine(Application.persistentDataPath, rel));
            }
            // Any other path that starts with a slash counts as rooted and is returned unchanged
            // rather than joined to dataPath.
            if (Path.IsPathRooted(p))
            {
                return p;
            }
            return Path.GetFullPath(Path.Combine(Application.dataPath, rel));
        }

        //located为true时path已是定位好的路径
        public static string ReadTXT(string path, bool located = false)
        {
            string file = located ? path : LocateFile(path);
            // A missing text file logs a warning, while ReadBytes returns null without logging.
            if (!File.Exists(file))
            {
                KLog.Warn("File not found:" + file);
                return null;
            }
            return File.ReadAllText(file, Encoding.UTF8);
        }

        public static byte[] ReadBytes(string path, bool located = false)
        {
            string file = located ? path : LocateFile(path);
            if (!File.Exists(file))
            {
                return null;
            }
            return File.ReadAllBytes(file);
        }
    }
}
