/*
 * Generated keys use the GUID "N" format, 32 hex digits without hyphens. PlayerPrefs.Save writes
 * the key to disk right away rather than at application exit.
 */
using System;
using UnityEngine;

namespace XiaWorld
{
    public partial class GlobleDataMgr
    {
        // 本机玩家的标识：第一次取时生成并记在 PlayerPrefs；全局数据与极难模式的世界都记着它，换了玩家便对不上
        public string GetUserKey()
        {
            string key = PlayerPrefs.GetString("UserKey");
            if (string.IsNullOrEmpty(key))
            {
                key = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString("UserKey", key);
                PlayerPrefs.Save();
            }
            return key;
        }
    }
}
