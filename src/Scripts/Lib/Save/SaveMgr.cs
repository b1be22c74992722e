/*
 * Writes and reads game save files under the saves folder. The string Save passes JSON text to
 * DoSave, either directly or on a foreground thread. DoSave writes the text compressed through
 * SevenZipHelper with an encrypted SaveHead, or as plain text behind a 100-character encrypted
 * header. It first writes a temporary file and then swaps that file in. Load reverses this by
 * extracting to a .osave file, parsing it as JSON and deleting it. GameWatch.Instance.Saving stays
 * raised while DoSave writes, and SaveMsg is set when it finishes.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using SevenZip;
using Assets.USecurity;
using System.Threading;

namespace XiaWorld
{
    [System.AttributeUsage(AttributeTargets.All, Inherited = true)]
    public class NeedSave :Attribute
    {
    }

    public class SaveMgr : IManagerModule
    {
        /// <summary>
        /// Set by Init and cleared by Destroy, so it is null outside that span.
        /// </summary>
        public static SaveMgr Instance;

        /// <summary>
        /// Holds the running threaded save, if there is one; the thread clears it itself when done,
        /// and a synchronous Save aborts it before writing.
        /// </summary>
        private Thread UpdateThread;

        public override void Init()
        {
            Instance = this;
        }

        /// <summary>
        /// 多线程存储
        /// </summary>
        public void Save(string js,string file = null,int auto = 0,g_emGameMode mode = g_emGameMode.Normal,bool txt = false,bool thread = false)
        {
            // Parsed once here, so the threaded and direct paths both receive the same version
            // value for the header.
            float version = float.Parse(Application.version);

            if(thread)
            {
                UpdateThread = new Thread(()=>
                {
                    DoSave(js,file,auto,mode,txt,version, true);
                    UpdateThread = null;
                });
                // A foreground thread keeps the process alive until the save completes, even if
                // the main thread ends first.
                UpdateThread.IsBackground = false;
                UpdateThread.Start();
                KLog.Warn("Thread Save");
            }
            else
            {
                // A synchronous save stops any threaded save still running, so only one DoSave
                // from this manager runs at a time.
                if(UpdateThread != null)
                {
                    UpdateThread.Abort();
                    UpdateThread = null;
                }
                DoSave(js, file, auto, mode, txt, version);
            }
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        void DoSave(string js, string file, int auto, g_emGameMode mode,bool txt,float version,bool isT = false)
        {            
            // Empty input writes nothing and leaves the Saving flag untouched.
            if (string.IsNullOrEmpty(js))
            {
                return;
            }

            GameWatch.Instance.Saving = true;

            // On a 32-bit process the uncompressed text format is used whatever the txt argument
            // says.
            if (IntPtr.Size == 4)
            {//32位进行txt存储
                txt = true;
            }

            //创建文件夹
            Directory.CreateDirectory(GFileUtil.LocateFile(string.Format("/saves")));

            string s = file;
            bool isOk = true;
            // With no file name, auto = 2 gives "AutoSave2"; otherwise a timestamp is used, with
            // underscores in the time because colons are not allowed in Windows file names. s
            // starts null, and concatenating onto null yields just the suffix.
            if(file == null)
            {
                if (auto > 0)
                {
                    s += "AutoSave" + auto;
                }
                else
                {
                    s += DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
                }
            }
            

            string path = GFileUtil.LocateFile(string.Format("/saves/{0}.save", s));
            // The data goes to "<name>.saveb" first, and the real .save is replaced only after
            // that write returns, so an exception leaves the previous save as it was.
            string temppath = path+"b";

            try
            {
            if (!txt)
            {
                byte[] datas = Encoding.UTF8.GetBytes(js);
                MemoryStream st = new MemoryStream(datas);
                    try
                    {
                        // Clears any temporary file left over from an earlier interrupted save.
                        File.Delete(temppath);
                        BuildSaveFile(st, temppath, version, mode);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                    st.Dispose();
                    st.Close();
                    
            }
            else
            {
                // The text-format header is a SaveHead with T = true, JSON-serialized and
                // encrypted, then space-padded to 100 characters; UpZip treats the first 100 bytes
                // as header and copies the rest as JSON.
                string script = AES.Encrypt(JsonConvert.SerializeObject(new SaveHead()
                {
                    V = version,
                    M = mode,
                    T = true,
                }), "<SAVE_KEY>");

                int length = 100 - script.Length;
                for (int i = 0; i < length; i++)
                {
                    script += ' ';
                }

                StreamWriter sw = new StreamWriter(temppath);
                sw.Write(script);
                sw.Write(js);

                sw.Close();
                sw.Dispose();
                }
            }
            catch (Exception e)
            {
                // The flag is reset before rethrowing, so a failed save does not leave the game
                // marked as saving.
                isOk = false;
                GameWatch.Instance.Saving = false;
                throw e;
            }

            GameWatch.Instance.Saving = false;
            if (isOk)
            {
                // File.Delete does nothing for a missing file, and File.Move fails when the
                // destination already exists, so the old save is deleted first.
                File.Delete(path);
                File.Move(temppath, path);
            }
            // SaveMsg signals completion to GameWatch; on the threaded path it is set from the
            // worker thread.
            GameWatch.Instance.SaveMsg = true;
            KLog.Warn("Save Finished");

        }


        /// <summary>
        /// 压缩文件
        /// </summary>
        public void Save(object data, string file = null,int auto = 0, g_emGameMode mode = g_emGameMode.Normal)
        {
            //创建文件夹
            Directory.CreateDirectory(GFileUtil.LocateFile(string.Format("/saves")));

            string s = file;
            if (file == null)
            {
                if (auto > 0)
                {
                    s += "AutoSave" + auto;
                }
                else
                {
                    s += DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss");
                }
            }

            // This stays empty when serialization throws, so the error is logged, a message is
            // shown and no file is written.
            string script = string.Empty;
            try
            {
                script = JsonConvert.SerializeObject(data, GameWatch.JsonSetting);
            }
            catch(Exception e)
            {
                KLog.Log(KLogLevel.Error, e.ToString()); ;
                Wnd_Message.Show(TFMgr.Get("非常抱歉！存档失败。\n愤怒的您可能会责怪开发团队，您的确有理由这样做，这本不应该发生。\n我们非常抱歉！请尝试再次存档或者读取旧的存档。\n如果需要支持或者报告问题，请发送邮件至:contact@studio.example。"));
            }

            if (!string.IsNullOrEmpty(script))
            {
                byte[] datas = Encoding.UTF8.GetBytes(script);
                MemoryStream st = new MemoryStream(datas);
                string path = GFileUtil.LocateFile(string.Format("/saves/{0}.save", s));

                // Unlike the string overload, this writes straight to the final path with no
                // temporary file and always compresses, even on 32-bit.
                BuildSaveFile(st, path, float.Parse(Application.version), mode);

                st.Dispose();
                st.Close();
            }
            
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        private void BuildSaveFile(Stream st, string path, float v, g_emGameMode mode)
        {
            // The header records version and mode but leaves T false, which is how UpZip
            // recognises a compressed save and hands it to SevenZipHelper.Unzip.
            string encodeScrpit = AES.Encrypt(JsonConvert.SerializeObject(new SaveHead()
            {
                V = v,
                M = mode,
            }), "<SAVE_KEY>");

            //开始压缩必须释放内部占用 32位64位 会爆内存...
            if (IntPtr.Size == 4)
            {
                // On 32-bit processes, whose address space is smaller, unreferenced memory is
                // collected before compression starts.
                GC.Collect();
            }
            SevenZipHelper.Zip(st, path, encodeScrpit);
        }
        /// <summary>
        /// 从文本解析存档数据
        /// </summary>
        public T LoadFromTxt<T>(string path) where T : new()
        {
            T t = default(T);

            try
            {
                // The argument itself is parsed as JSON text; on failure the error is logged and
                // default(T) is returned, which is null for class types.
                t = JsonConvert.DeserializeObject<T>(path, GameWatch.JsonSetting);
            }
            catch (Exception e)
            {
                KLog.Log(KLogLevel.Error, e.ToString());
            }

            return t;
        }

        /// <summary>
        /// Header carried by every save: V is the game version, M the game mode, and T is true only
        /// for the uncompressed text format written by DoSave.
        /// </summary>
        public struct SaveHead
        {
            /// <summary>
            /// 版本
            /// </summary>
            public float V;
            /// <summary>
            /// 模式
            /// </summary>
            public g_emGameMode M;
            /// <summary>
            /// 存储方式
            /// </summary>
            public bool T;
        }

        void UpZip(string OriPath, string destPath,bool head=false)
        {
            // The header's T flag picks the format: compressed saves are unzipped, and text saves
            // are copied without their first 100 bytes.
            if (!GameUlt.GetFileHead(OriPath).T)
            {
                SevenZipHelper.Unzip(OriPath, destPath, true);
            }
            else
            {
                FileStream FS = new FileStream(OriPath, FileMode.Open);
                byte[] head_datas = new byte[100];
                FS.Read(head_datas, 0, 100);

                // A file shorter than 100 bytes gives a negative size here and throws, which Load
                // catches and logs.
                byte[] text_datas = new byte[FS.Length - 100];
                FS.Read(text_datas, 0, (int)FS.Length - 100);
                FS.Close();
                FS.Dispose();

                FileStream FS2 = new FileStream(destPath, FileMode.Create);
                FS2.Write(text_datas, 0, text_datas.Length);
                FS2.Close();
                FS2.Dispose();
            }

        }

        /// <summary>
        /// 从硬盘读取存档 返回存档数据
        /// </summary>
        public T Load <T>(string path) where T : new()
        {
            string orip = GFileUtil.LocateFile(string.Format("/saves/{0}.save", path));

            try
            {
                // Extraction writes a sibling file, e.g. /saves/A.save gives /saves/A.osave. On
                // failure that file is deleted, so opening it below throws and Load returns
                // default(T).
                UpZip(orip, orip.Replace(".save", ".osave"),true);
            }
            catch (Exception e)
            {
                KLog.Log(KLogLevel.Error, e.ToString());
                File.Delete(orip.Replace(".save", ".osave"));
            }

            string path2 = orip.Replace(".save", ".osave");
            T t = default(T);
            try
            {
                StreamReader sr = new StreamReader(path2);//特别特别慢
                char[] head = new char[1];
                sr.Read(head, 0, 1);

                // A leading 'v' marks saves whose first line is not JSON, so the rest of that line
                // is skipped. Otherwise the consumed character is put back in front of the
                // remaining text.
                if (head[0] == 'v')
                {//我好笨 一开始没存储json所以导致读取的时候必需要去掉第一行
                    sr.ReadLine();
                    t = JsonConvert.DeserializeObject<T>(sr.ReadToEnd(), GameWatch.JsonSetting);
                }
                else
                {
                    t = JsonConvert.DeserializeObject<T>(head[0] + sr.ReadToEnd(), GameWatch.JsonSetting);
                }
                sr.Close();
                sr.Dispose();
                // The temporary .osave is removed only after a successful parse; if parsing throws
                // it stays on disk and default(T) is returned.
                File.Delete(path2);
            }
            catch (Exception e)
            {
                KLog.Log(KLogLevel.Error, e.ToString());
            }
            return t;
        }



        /// <summary>
        /// 返回从硬盘读取到的版本号
        /// </summary>
        public float GetVersion(string path)
        {
            string orip = GFileUtil.LocateFile(string.Format("/saves/{0}.save", path));
            // Returns 0 when the file is missing or its header cannot be read.
            float v2 = 0;
            try
            {
                v2 = GameUlt.GetFileHead(orip).V;
            }
            catch (Exception e)
            {
                KLog.Log(KLogLevel.Error, e.ToString());
            }

            return v2;
        }

        public override void Destroy()
        {
            Instance = null;
        }
    }
}
