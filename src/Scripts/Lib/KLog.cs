/*
 * Formats a message, puts its level name in brackets in front, and sends it to Debug.Log. Every
 * level, Error included, therefore appears as a plain log entry.
 */
using UnityEngine;

namespace XiaWorld
{
    //游戏日志：带等级写到Unity的Debug.Log
    public static class KLog
    {
        public static void Log(KLogLevel level, string format, params object[] args)
        {
            // With no arguments the format is used as is, so braces in a plain message do not make
            // string.Format throw.
            string msg = args == null || args.Length == 0 ? format : string.Format(format, args);
            Debug.Log(string.Format("[{0}] {1}", level, msg));
        }

        public static void Dbg(string format, params object[] args)
        {
            Log(KLogLevel.Debug, format, args);
        }

        public static void Warn(string format, params object[] args)
        {
            Log(KLogLevel.Warning, format, args);
        }

        public static void Err(string format, params object[] args)
        {
            Log(KLogLevel.Error, format, args);
        }
    }
}
