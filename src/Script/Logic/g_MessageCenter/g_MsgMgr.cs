/*
 * Keeps the game's pending notices, loading their definitions from the NpcUIEvent table and
 * storing live messages by owner id and then by the definition's Type, so each owner holds at most
 * one message per Type. AddMsg filters and ranks incoming notices, DoAddMsg writes the slot and
 * pushes it to Wnd_GameMain, and every removal path goes through DoRemoveMsg. OnAddMsg and
 * OnRemoveMsg keep a per-owner two-slot counter in step with the stored messages, which
 * CheckNpcMsgCount exposes. Init must run first, because MsgData.GetDesc and LookMsg reach
 * definitions through the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class MsgMgr : IManagerModule
    {
        public enum Msg_Kind
        {
            YellowAlert,
            RedAlert
        }
        /// <summary>
        /// Row of the NpcUIEvent table. Flag fields are true when the column holds a number of at
        /// least 1, and a Kind of 1 or more counts as the severe bucket everywhere in this class.
        /// </summary>
        public class MsgDef
        {
            public int ID;
            public string Title;
            public string Desc;
            public string Type;
            public bool Pop;
            public int Level;
            public int Kind;
            public bool Alone;
            public bool AutoRemove;
            public bool SpeedSlow;
        }
        /// <summary>
        /// One live message. tid holds the owner id, -1 for ownerless, and tkey is a map key the
        /// camera jumps to on click.
        /// </summary>
        public class MsgData
        {
            public int tid;
            public int id;
            public string param;
            public float t;
            public int tkey;
            public string Flag;
            /// <summary>
            /// Title is a format string: with a positive tid, {0} is the owner's name and {1} is
            /// param, otherwise {0} is param. Passing true appends a newline and the definition's
            /// Desc.
            /// </summary>
            public string GetDesc(bool desc=false)
            {
                var msgDef = Instance.GetMsgDef(id);
                if (tid > 0)
                {
                    var thing = ThingMgr.Instance.FindThingByID(tid);
                    return string.Format(msgDef.Title,thing.GetName(), param)+(desc?"\n"+msgDef.Desc:string.Empty);
                }

                return string.Format(msgDef.Title, param) + (desc ? "\n" + msgDef.Desc : string.Empty);
            }
        }
        public static MsgMgr Instance { get; private set; }

        public override bool PauseUpdate { get { return true; } }

        private Dictionary<int, MsgDef> mapMsgDefs = new Dictionary<int, MsgDef>();
        /// <summary>
        /// Owner id, or -1 when no Thing is given, mapped to Type then MsgData. Empty inner maps
        /// are dropped by DoRemoveMsg.
        /// </summary>
        private Dictionary<int, Dictionary<string, MsgData>> mapMsgs = new Dictionary<int, Dictionary<string, MsgData>>();
        /// <summary>
        /// Per owner: index 0 counts messages with Kind below 1 and index 1 counts those with Kind
        /// 1 or more.
        /// </summary>
        private Dictionary<int, int[]> map_NpcMsgCount = new Dictionary<int, int[]>();

        /// <summary>
        /// Every id that passes AddMsg's checks is appended here, and an AddMsg call with checkfram
        /// set is dropped when its id is already listed.
        /// </summary>
        private List<int> FrameAdd = new List<int>();

        public override void Init()
        {
            // Set before InitDef so that anything reading definitions through Instance already
            // sees this object.
            Instance = this;
            InitDef();
        }

        /// <summary>
        /// Drops all of the owner's messages and its counter at once, removing each one from the UI
        /// first. OnRemoveMsg is not run per message because the whole counter entry is deleted.
        /// </summary>
        public void RemoveMsgByThing(Thing npc)
        {
            Dictionary<string, MsgData> lst = null;
            if (mapMsgs.TryGetValue(npc.ID, out lst))
            {
                foreach (var item in lst)
                {
                    Wnd_GameMain.Instance.RemoveMsg(item.Value);
                }
            }
            mapMsgs.Remove(npc.ID);
            map_NpcMsgCount.Remove(npc.ID);
        }
        /// <summary>
        /// Returns null when the owner has no counted messages, otherwise the live two-slot array
        /// rather than a copy.
        /// </summary>
        public int[] CheckNpcMsgCount(Thing npc)
        {
            int[] count = null;
            map_NpcMsgCount.TryGetValue(npc.ID, out count);
            return count;
        }

        private void InitDef()
        {
            var path = GFileUtil.LocateFile(@"Settings/Ui/NpcUIEvent.txt");
            var txt = GFileUtil.ReadTXT(path.Replace("\\", "/"), true);
            KTabObject kto = KTabReader.OpenString(txt, System.Text.Encoding.UTF8);
            // Data rows start at row 3. Rows with ID 0 are skipped, and a row that throws is
            // logged with its number and skipped without stopping the load.
            for (int i = 3; i <= kto.Row; i++)
            {
                try
                {
                    MsgDef data = new MsgDef();
                    data.ID = kto.GetValue<int>(i, "ID");
                    if (data.ID == 0)
                        continue;
                    data.Title = kto.GetValue<string>(i, "Title");
                    data.Desc = kto.GetValue<string>(i, "Desc");
                    data.Kind = kto.GetValue(i, "Kind", 0);
                    data.Type = kto.GetValue<string>(i, "Type");
                    // With no Type given, the ID string becomes the Type, so that definition gets
                    // a slot of its own instead of sharing one.
                    if (string.IsNullOrEmpty(data.Type)) data.Type = data.ID.ToString();
                    data.AutoRemove = kto.GetValue(i, "AutoRemove",0)>=1;
                    data.SpeedSlow = kto.GetValue(i, "SpeedSlow", 0) >= 1;
                    data.Pop = kto.GetValue(i, "Pop", 0) >= 1;
                    data.Alone = kto.GetValue(i, "Alone", 0) >= 1;


                    mapMsgDefs[data.ID] = data;

                }
                catch (Exception ex)
                {
                    KLog.Err(path + "\nROW:" + i + "\n" + ex.ToString());
                    continue;
                }
            }

            // The language table only overwrites Title and Desc of IDs already loaded, so IDs
            // missing from the base table are ignored.
            var kto2 = ModsMgr.Instance.OpenTableLanguage(@"Settings/Ui/NpcUIEvent.txt", System.Text.Encoding.UTF8);
            if (kto2 != null)
            {
                for (int i = 3; i <= kto2.Row; i++)
                {
                    try
                    {
                        var id = kto2.GetValue<int>(i, "ID");
                        if (id == 0)
                            continue;
                        MsgMgr.MsgDef data = null;
                        if (mapMsgDefs.TryGetValue(id, out data))
                        {
                            data.Title = kto2.GetValue<string>(i, "Title");
                            data.Desc = kto2.GetValue<string>(i, "Desc");
                        }


                    }
                    catch (Exception ex)
                    {
                        KLog.Err(@"Settings/Ui/NpcUIEvent.txt" + "\nROW:" + i + "\n" + ex.ToString());
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up by the definition's Type, so it removes whatever message that owner holds in
        /// that slot, even one added under a different id of the same Type.
        /// </summary>
        public void RemoveMsg(int id, Thing npc = null)
        {
            var npcid = npc != null ? npc.ID : -1;
            var msgDef = GetMsgDef(id);
            Dictionary<string, MsgData> lst = null;
            if (!mapMsgs.TryGetValue(npcid, out lst))
                return;
            MsgData data = null;
            if (!lst.TryGetValue(msgDef.Type, out data))
                return;
            DoRemoveMsg(data);
            Wnd_GameMain.Instance.RemoveMsg(data);
        }
        public void RemoveMsgByType(string type, Thing npc = null)
        {
            var npcid = npc != null ? npc.ID : -1;
            Dictionary<string, MsgData> lst = null;
            if (!mapMsgs.TryGetValue(npcid, out lst))
                return;
            MsgData data = null;
            if (!lst.TryGetValue(type, out data))
                return;
            DoRemoveMsg(data);
            Wnd_GameMain.Instance.RemoveMsg(data);
        }

        /// <summary>
        /// Each message is re-added under the new owner, keeping id, param and target key, before
        /// all of the old owner's messages and counts are cleared.
        /// </summary>
        public void ChangeMsgOwner(Thing from, Thing to)
        {
            Dictionary<string, MsgData> lst = null;
            if (mapMsgs.TryGetValue(from.ID, out lst))
            {
                foreach (var item in lst)
                {
                    this.AddMsg(item.Value.id, to, item.Value.param, item.Value.tkey, true);
                }
            }
            RemoveMsgByThing(from);
        }

        public void AddMsg(int id, Thing npc = null, string param = null, int targetkey = 0, bool updateold = true, bool checkfram=false)
        {
            // Nothing is recorded in teach mode or build mode.
            if(GameMain.Instance.TeachMode|| World.Instance.GameMode == g_emGameMode.Build)
            {
                return;
            }
            if (checkfram&&this.FrameAdd.Contains(id))
            {
                return;
            }
            var def = GetMsgDef(id);
            GException.G_Assert(def != null);
            var npcid = npc != null ? npc.ID : -1;
            Dictionary<string, MsgData> lst = null;
            if (!mapMsgs.TryGetValue(npcid, out lst))
            {
                lst = new Dictionary<string, MsgData>();
                mapMsgs[npcid] = lst;
            }
            // For non-Alone definitions, a repeat of the same id and param only refreshes the
            // owner and target key. A different message in the slot is replaced only when its
            // Level is not higher than the new one; for example, an old Level of 2 blocks a new
            // Level of 1. Alone definitions skip both checks and go straight to DoAddMsg.
            if(!def.Alone ) 
            {
                MsgData data = null;
                if (!lst.TryGetValue(def.Type, out data))
                {
                    // A fresh entry has id 0, which matches no loaded definition, so it always
                    // falls through to the replacement path.
                    data = new MsgData();
                    lst[def.Type] = data;
                }
                if (data.id == id && data.param == param)
                {
                    if (npc != null) data.tid = npc.ID;
                    data.tkey = targetkey;
                    if(updateold)Wnd_GameMain.Instance.UpdateMsg(data);
                    return;
                }
                else
                {
                    if (data.id != 0)
                    {
                        var olddef = GetMsgDef(data.id);
                        if (olddef.Level > def.Level)
                            return;
                        DoRemoveMsg(data);
                    }
                }
            }
            


            FrameAdd.Add(id);
            DoAddMsg(npcid, id, param, targetkey);
            EventMgr.Instance.EventTrigger(g_emEvent.AddMsg, npc, id);

        }
        /// <summary>
        /// Builds one text block for the owner, with severe messages (Kind 1 or more) first in red
        /// and the rest after in orange, each ending in a newline. Returns an empty string when the
        /// owner has none.
        /// </summary>
        public string GetNpcMsgs(Npc npc)
        {
            List<MsgData> msg1 = new List<MsgData>();
            List<MsgData> msg2 = new List<MsgData>();
            Dictionary<string, MsgData> lst = null;
            string txt = string.Empty;
            if (this.mapMsgs.TryGetValue(npc.ID, out lst)&&lst!=null)
            {
                foreach(KeyValuePair<string, MsgData> kvp in lst)
                {
                    var def= GetMsgDef(kvp.Value.id);
                    if(def.Kind>=1)
                    {
                        msg1.Add(kvp.Value);
                    }
                    else
                    {
                        msg2.Add(kvp.Value);
                    }
                }
                foreach (var item in msg1)
                {
                    txt += string.Format("[color=#FF0000]{0}[/color]\n",item.GetDesc(false));
                }
                foreach (var item in msg2)
                {
                    txt += string.Format("[color=#D17300]{0}[/color]\n", item.GetDesc(false));
                }
            }
            return txt;

        }
        public void LookAllMsg(Npc npc)
        {
            Dictionary<string, MsgData> lst = null;
            if (!mapMsgs.TryGetValue(npc.ID, out lst))
                return;
            // Values are copied first because LookMsg can remove entries from this same
            // dictionary, and removing while enumerating it would throw.
            List<MsgData> lst2 = new List<MsgData>();
            foreach (var item in lst)
            {
                lst2.Add(item.Value);
            }

            foreach (var item in lst2)
            {
                // The UI is left alone here; only AutoRemove messages leave the stored state.
                LookMsg(item, false);
            }
        }

        /// <summary>
        /// Uses data.tid as the owner key and the definition's Type as the slot, mirroring how
        /// DoAddMsg stored it, then updates the counters.
        /// </summary>
        private void DoRemoveMsg(MsgData data)
        {
            var msgDef = GetMsgDef(data.id);
            if(mapMsgs.ContainsKey(data.tid))
            {
                mapMsgs[data.tid].Remove(msgDef.Type);
                if(mapMsgs[data.tid].Count == 0)
                {
                    mapMsgs.Remove(data.tid);
                }
            }
            
            OnRemoveMsg(data);
        }

        private void DoAddMsg(int npcid, int id, string param = null, int tkey = 0)
        {
            var msgDef = GetMsgDef(id);
            Dictionary<string, MsgData> lst = null;
            if (!mapMsgs.TryGetValue(npcid, out lst))
            {
                lst = new Dictionary<string, MsgData>();
                mapMsgs[npcid] = lst;
            }
            MsgData data = null;
            // An existing entry in the slot is reused and overwritten in place, so any UI
            // reference to that object sees the new values.
            if (!lst.TryGetValue(msgDef.Type, out data))
            {
                data = new MsgData();
                lst[msgDef.Type] = data;
            }
            
            data.tid = npcid;
            data.id = id;
            data.param = param;
            data.t = 0;
            data.tkey = tkey;
            
            OnAddMsg(data);
            // Only Pop definitions reach the message window, with the error sound for severe kinds
            // and the info sound otherwise.
            if (msgDef.Pop)
            {
                Wnd_GameMain.Instance.AddMsg(data);
                if (msgDef.Kind >= 1)
                {
                    GameWatch.Instance.PlayUIAudio("Sound/UI/errorpop");
                }
                else
                {
                    GameWatch.Instance.PlayUIAudio("Sound/UI/infopop");
                }
            }
        }

        private void OnAddMsg(MsgData data)
        {
            int[] count = null;
            if(!map_NpcMsgCount.TryGetValue(data.tid, out count))
            {
                count = new int[2];
                map_NpcMsgCount[data.tid] = count;
            }
            var msgDef= GetMsgDef(data.id);
            count[msgDef.Kind>=1?1:0]++;

            // Any SpeedSlow message changes the game speed through MainManager with the value 1.
            if (msgDef.SpeedSlow) MainManager.Instance.ChangeSpeed(1);
        }

        private void OnRemoveMsg(MsgData data)
        {
            int[] count = null;
            if (!map_NpcMsgCount.TryGetValue(data.tid, out count))
            {
                return;
            }
            var msgDef = GetMsgDef(data.id);
            count[msgDef.Kind>=1?1:0]--;
            // The owner's counter entry is dropped once both buckets reach zero, so
            // CheckNpcMsgCount then returns null.
            if (count[0] == 0 && count[1] == 0)
                map_NpcMsgCount.Remove(data.tid);
        }
        

        /// <summary>
        /// Returns null for an unknown id. AddMsg asserts on that, but other callers use the result
        /// directly.
        /// </summary>
        public MsgDef GetMsgDef(int id)
        {
            MsgDef ret = null;
            mapMsgDefs.TryGetValue(id, out ret);
            return ret;
        }

        /// <summary>
        /// Button 0 focuses the camera on tkey when it is positive, otherwise on the owning Thing,
        /// which is also selected unless individual command mode is active. Ownerless messages with
        /// no key do nothing. Button 1 treats the click as reading the message.
        /// </summary>
        public void ClickItem(MsgData data, int bnt)
        {
            if(bnt == 0)
            {
                if (data.tkey > 0)
                {
                    MapCamera.Instance.LookKey(data.tkey);
                }
                else if (data.tid > 0)
                {
                    var npc = ThingMgr.Instance.FindThingByID(data.tid);
                    if (npc != null)
                    {
                        if(UILogicMgr.Instance.GetCurMode().Mode != g_emUILogicMode.IndividualCommand)
                        {
                            UILogicMode_Select.Instance.SelectThing(npc);
                        }
                        MapCamera.Instance.LookKey(npc.Key);
                    }
                }
            }
            else if (bnt == 1)
            {
                LookMsg(data);
            }

        }
        /// <summary>
        /// Only AutoRemove definitions are cleared when read. cleanui decides whether the message
        /// window entry goes as well.
        /// </summary>
        public void LookMsg(MsgData data,bool cleanui=true)
        {
            var mDef = Instance.GetMsgDef(data.id);
            if (mDef.AutoRemove)
            {
                DoRemoveMsg(data);
            }
            if (cleanui&&mDef.AutoRemove) Wnd_GameMain.Instance.RemoveMsg(data);
        }

        public void Render(float dt)
        {
        }
        /// <summary>
        /// Re-sends only ownerless messages (key -1) to the message window; keys above 0, which
        /// belong to Things, are skipped.
        /// </summary>
        public void ShowAll()
        {
            foreach (var kvp0 in mapMsgs)
            {
                if (kvp0.Key > 0) continue;
                foreach(var kvp in kvp0.Value)Wnd_GameMain.Instance.AddMsg(kvp.Value);
            }
        }

        public override void Destroy()
        {
            Instance = null;
        }
    }
}
