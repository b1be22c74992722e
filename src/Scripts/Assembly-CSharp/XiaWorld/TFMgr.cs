/*
 * Maps source strings to translated ones. The static Get forwards to the shared Instance, whose
 * GetValue loads the CodeDictionary table on first use and falls back to the key itself when no
 * entry matches. Because Language returns "cn", GetValue returns every key unchanged and never
 * reaches Init.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using XiaWorld;
///翻译管理


public class TFMgr
{
    //标志是否初始化
    private bool init;

    //键值对
    private Dictionary<int, string> KV = new Dictionary<int, string>();

    public static TFMgr Instance = new TFMgr();

    //Get接口，外部调用
    public static string Get(string key)
    {
        return Instance.GetValue(key);
    }
    //初始化
    public void Init()
    {
       KV.Clear();
        // The path is resolved through ModsMgr; an empty result leaves KV empty but still marks
        // the table as initialised.
        string path = ModsMgr.Instance.GetFilePathOnly(string.Format("Language/{0}/CodeDictionary.txt", Language));    //路径读取
         if (!string.IsNullOrEmpty(path)) {

                KTabObject tab = KTabReader.Open(path, Encoding.UTF8, true);    //字段读取

                // Rows start at 2, so row 1 is never stored; a row that throws is logged and
                // skipped, and the loop carries on with the rest.
                for (int row = 2; row <= tab.Row; ++row)            //遍历行
                {
                    try
                    {

                        string key = tab.GetValue<string>(row, "Key");      //获取Key
                        string value = tab.GetValue<string>(row, "Value");  //获取Value
                        
                        key = key.Replace("\\n", "\n");                     //格式化
                        key = key.Replace("\\t", "\t");
                        value = value.Replace("\\n", "\n");
                        value = value.Replace("\\t", "\t");
                        // Entries are keyed by the string's hash after escape conversion, so a
                        // later duplicate key overwrites an earlier one.
                        KV[key.GetHashCode()] = value;                      //字段赋值
                    }
                    catch (System.Exception e)
                    {
                        KLog.Err(e.ToString());
                    }
                }
         }

        init = true;
    }

    //语言环境
    public string Language
    {
        //读取
        get
        {
            return "cn";
        }
    }

    //获取value
    public string GetValue(string key)
    {
        //非中文则去翻译
        if (Language == "cn")
        {
            return key;
        }
        if (!init)
        {
            Init();
        }
        string text = null;
        if (KV.TryGetValue(key.GetHashCode(), out text))
        {
            return text;
        }

        return key;
    }
}
