/*
 * Loads a tab-separated table from a file or a string into a KTabObject. A missing file or empty
 * text gives null.
 */
using System.IO;
using System.Text;

namespace XiaWorld
{
    //读取制表符分隔的表格文件
    public static class KTabReader
    {
        //located为true时path已是定位好的路径
        public static KTabObject Open(string path, Encoding encoding = null, bool located = false)
        {
            string file = located ? path : GFileUtil.LocateFile(path);
            if (!File.Exists(file))
            {
                KLog.Warn("Table not found:" + file);
                return null;
            }
            // UTF-8 is used when no encoding is given.
            return OpenString(File.ReadAllText(file, encoding ?? Encoding.UTF8), encoding);
        }

        public static KTabObject OpenString(string text, Encoding encoding = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            // A leading byte-order mark is removed, so the first header name can be looked up by
            // its plain text.
            if (text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            return new KTabObject(text);
        }
    }
}
