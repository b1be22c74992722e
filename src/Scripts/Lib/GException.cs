/*
 * Exception type for failed assertions. G_Assert throws it when the condition is false, and
 * G_LogProcessError only logs the current stack trace.
 */
using System;

namespace XiaWorld
{
    //断言失败时抛出的异常
    public class GException : Exception
    {
        public GException(string msg) : base(msg)
        {
        }

        public static void G_Assert(bool condition, string msg = null)
        {
            if (!condition)
            {
                throw new GException(string.IsNullOrEmpty(msg) ? "Assert failed" : "Assert failed: " + msg);
            }
        }

        //流程错误只记录不中断，返回true表示出错
        public static bool G_LogProcessError(bool condition)
        {
            if (!condition)
            {
                KLog.Err("Process error:\n" + Environment.StackTrace);
            }
            // Returns the opposite of condition, so callers can write if (G_LogProcessError(ok))
            // return;.
            return !condition;
        }
    }
}
