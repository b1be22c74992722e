/*
 * Keeps the game's message log. InitMessageAttribute reads one MessageAttribute per row of a tab
 * table. AddMessage files each new MessageData in a removal bucket (Auto, Condition or Lookover),
 * keyed by the attribute's type string, and m_mapLevelMsg holds every live and expired message in
 * the order added. Every expiry path ends in AddRemoveMessage: the per-frame countdown in Step,
 * explicit RemoveMessage calls, and Npc removal events handled by CheckThingConditionRemove.
 * AddRemoveMessage marks the message expired, moves it into a capped "-1" history list, drops its
 * Npc tips and refreshes Wnd_MessageBox. Init must run first because it sets Instance and creates
 * the history list, and ShowAll rebuilds the Npc hooks and tips that Load leaves out.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using XiaWorld.SaveLoad;
using UnityEngine;
using System.Threading;
using XLua;

namespace XiaWorld
{
    /// <summary>
    /// Exposed to Lua through XLua, and driven as an IManagerModule through its Init, Step, Save,
    /// Load and Destroy overrides.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public class MessageMgr : IManagerModule
    {
        public static bool UseOldMessage = false;

        #region 枚举
        /// <summary>
        /// Importance sets an Auto message's lifetime: Tip 5, Notice 10 and Warning 15 seconds.
        /// Only Notice and Warning enter the per-Npc tip lists. Other gives no lifetime, so
        /// _RemoveTime stays at its default 0 and such an Auto message expires the first time the
        /// countdown reaches it.
        /// </summary>
        public enum Message_ImportanceLevel { Tip, Notice, Warning, Other }
        /// <summary>
        /// Table values 0, 1 and 2 choose the bucket a message lives in. Remove (1000) is only the
        /// key of the history bucket, and AddMessage builds nothing for it or for any value outside
        /// the first three.
        /// </summary>
        public enum Message_RemoveType { Auto, Condition, Lookover, Remove = 1000 }
        /// <summary>
        /// OnAddMessage lowers the game speed for Pause and every later value; None leaves the
        /// speed alone.
        /// </summary>
        public enum Message_WorldSpeed { None, Pause, Lv1, Lv2, Lv3 }
        /// <summary>
        /// Duplicate policy applied in CheckMessageType. SameR_DiffA drops a new message whose
        /// attribute id and set of things both match an existing one. Add always keeps it. Refresh
        /// drops it if any message with the same attribute id is already in the type list.
        /// </summary>
        public enum Message_SameType { SameR_DiffA, Add, Refresh }
        /// <summary>
        /// Read from the table and stored on the attribute; nothing in this class acts on the
        /// value.
        /// </summary>
        public enum Message_LocationType { None, Happen, Obj, SelectObj }
        #endregion

        /// <summary>
        /// Length limit used by GetDesc and GetWholeContext. Once the text plus the suffix passes
        /// it, the text is cut and "..." is inserted before the suffix.
        /// </summary>
        public int _massageDesMaxLenght = 9;
        /// <summary>
        /// Attribute per table ID, filled once at Init. OnAddMessage, AddRemoveMessage, SetNpcTips
        /// and Load index it directly, so an id missing from the table throws there, while
        /// GetMessageAttribute returns null instead.
        /// </summary>
        public Dictionary<int, MessageAttribute> m_mapMsgArtb = new Dictionary<int, MessageAttribute>();
        /// <summary>
        /// Flat list of all messages, live and expired, in the order they were added.
        /// AddRemoveMessage moves an expired message to the end, and Save writes this list out as
        /// it stands.
        /// </summary>
        public List<MessageData> m_mapLevelMsg = new List<MessageData>();
        // 消息分类包含：自动过期、查看过期、条件过期  & 按照下面这个队列的结构分类
        public Dictionary<Message_RemoveType, Dictionary<string, List<MessageData>>> m_mapMsgDatas = new Dictionary<Message_RemoveType, Dictionary<string, List<MessageData>>>();

        // 只存消息有关系的NPC
        Dictionary<int, Dictionary<Message_ImportanceLevel, List<MessageData>>> _NpcMessageHead =
            new Dictionary<int, Dictionary<Message_ImportanceLevel, List<MessageData>>>();

        #region 变量
        /// <summary>
        /// Set in Init. The static GetMessageInfo and the MessageData methods reach the manager
        /// only through this.
        /// </summary>
        public static MessageMgr Instance { get; private set; }
        /// <summary>
        /// The three live buckets map an attribute's _Type string to its messages. They are the
        /// same dictionary objects registered in m_mapMsgDatas, so a change through either path
        /// shows in both.
        /// </summary>
        Dictionary<string, List<MessageData>> _AutoMessageDatas = new Dictionary<string, List<MessageData>>();
        Dictionary<string, List<MessageData>> _ConditionMessageDatas = new Dictionary<string, List<MessageData>>();
        Dictionary<string, List<MessageData>> _LookoverMessageDatas = new Dictionary<string, List<MessageData>>();

        /// <summary>
        /// Cap on the history list. AddRemoveMessage drops the oldest entry at the cap, and Load
        /// stops restoring expired messages once it is reached.
        /// </summary>
        int RemoveMessageMaxCount = 50;
        /// <summary>
        /// Only the key "-1" is used. Init creates that list, and AddRemoveMessage and Load index
        /// it without checking.
        /// </summary>
        Dictionary<string, List<MessageData>> _RemoveMessageDatas = new Dictionary<string, List<MessageData>>();
        #endregion

        #region 继承方法：初始化、储存读取、更新
        /// <summary>
        /// Registers each bucket under its removal type so lookups by attribute reach the right
        /// dictionary. It also creates the single "-1" history list that later code indexes
        /// directly.
        /// </summary>
        public override void Init()
        {
            Instance = this;
            InitMessageAttribute();
            m_mapMsgDatas[Message_RemoveType.Auto] = _AutoMessageDatas;
            m_mapMsgDatas[Message_RemoveType.Condition] = _ConditionMessageDatas;
            m_mapMsgDatas[Message_RemoveType.Remove] = _RemoveMessageDatas;
            m_mapMsgDatas[Message_RemoveType.Lookover] = _LookoverMessageDatas;
            _RemoveMessageDatas["-1"] = new List<MessageData>();
        }

        /// <summary>
        /// Parses the message table into m_mapMsgArtb, starting at row index 3 and running to
        /// data.Row inclusive. Each row has its own try block, so a bad row is logged and skipped
        /// without stopping the rest. A row with ID 0 is ignored, and a repeated ID overwrites the
        /// earlier row.
        /// </summary>
        void InitMessageAttribute()
        {
            string path = GFileUtil.LocateFile("Settings/Ui/NewNpcUIEvent.txt");
            // Backslashes from the located path are turned into forward slashes before the read.
            string content = GFileUtil.ReadTXT(path.Replace(@"\", "/"));
            var data = KTabReader.OpenString(content, System.Text.Encoding.UTF8);
            for (int i = 3; i <= data.Row; i++)
            {
                try
                {
                    MessageAttribute messageAtr = new MessageAttribute();
                    messageAtr._ID = data.GetValue<int>(i, "ID");
                    if (messageAtr._ID == 0)
                        continue;
                    messageAtr._WholeContent = data.GetValue<string>(i, "WholeContent");
                    messageAtr._TipDesc = data.GetValue<string>(i, "TipDesc");
                    messageAtr._Type = data.GetValue<string>(i, "Type");
                    messageAtr._TypeLevel = data.GetValue<int>(i, "TypeLevel");
                    // With no type string, the ID becomes the type, so the message gets a type
                    // list of its own in its bucket.
                    if (string.IsNullOrEmpty(messageAtr._Type)) {
                        messageAtr._Type = messageAtr._ID.ToString();                         // 没有消息类型，自己你为他唯一的
                    }
                    
                    messageAtr._ImportanceLevel = (Message_ImportanceLevel)data.GetValue<int>(i, "ImportanceLevel");
                    // Any value of 1 or more turns the Npc tips on.
                    messageAtr._IsShowNpcTips = data.GetValue<int>(i, "IsShowNpcTips") >= 1;
                    // These enum casts are unchecked, so a number outside an enum is kept as its
                    // raw value. For RemoveType, that means AddMessage creates nothing.
                    messageAtr._RemoveType = (Message_RemoveType)data.GetValue<int>(i, "RemoveType");
                    messageAtr._WorldSpeed = (Message_WorldSpeed)data.GetValue<int>(i, "WorldSpeed");
                    messageAtr._SameType = (Message_SameType)data.GetValue<int>(i, "SameType");
                    messageAtr._LocationType = (Message_LocationType)data.GetValue<int>(i, "LocationType");

                    // 采购1&采购2/采购3_能量治疗 =>> 采购1&采购2_能量治疗 + 采购3_能量治疗；**与配置表格式相契合**因为存在了收集落地桶问题
                    string content1 = data.GetValue<string>(i, "Content");
                    // Splits on '_'. For "A_B/C_D" this gives ["A","B/C","D"], _ContentBran
                    // becomes ["B","C"] and _Content becomes "A{2}D". The second segment is
                    // replaced by the {2} placeholder that SetDesc fills with the chosen branch
                    // text. A single segment leaves the content unchanged and the branch array
                    // empty.
                    string[] contents = MessageMgrTools.GetStringForSymbols(content1, new char[] { '_' });
                    // 序号0：默认2个变量，序号1是分类用的，也可以没有
                    if (contents.Length > 1) {
                        messageAtr._ContentBran = MessageMgrTools.GetStringForSymbols(contents[1],new char[] { '/' });
                    }

                    // Starts as null; string concatenation treats null as empty, and Split always
                    // yields at least one segment.
                    string newString = null;
                    for (int j = 0; j < contents.Length; j++)
                    {
                        string con = contents[j];
                        if(j ==1)
                            con = @"{2}";
                        newString += con;
                    }

                    messageAtr._Content = newString;
                    m_mapMsgArtb[messageAtr._ID] = messageAtr;
                }
                catch (Exception ex)
                {
                    // The file path and row number in the log point to the failing table row.
                    KLog.Err(path + "\nROW:" + i + "\n" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Runs the base step, then counts down the Auto messages.
        /// </summary>
        public override void Step(float dt)
        {
            base.Step(dt);
            CheckAutoRemove(dt);
        }

        /// <summary>
        /// Lowers each Auto message's _RemoveTime by dt / Time.timeScale, so the countdown runs in
        /// unscaled time. For example, dt 0.2 at timeScale 2 subtracts 0.1.
        /// </summary>
        void CheckAutoRemove(float dt)
        {
            if (_AutoMessageDatas.Count == 0) return;
          
            foreach (var kv in _AutoMessageDatas)// _AutoMessageDatas 与 _LookoverMessageDatas 是同级的；
            {
                for (int i = 0; i < kv.Value.Count; i++)
                {
                    kv.Value[i]._RemoveTime -= dt / Time.timeScale;
                    if (kv.Value[i]._RemoveTime <= 0)
                    {
                        // 放入过期队列中；
                        var temp = kv.Value[i];
                        kv.Value.RemoveAt(i);
                        temp._Time = World.Instance.TolSecond;
                        AddRemoveMessage(temp);
                        // At most one message per type list expires per call. Any other message
                        // that reached zero in the same list waits for a later frame.
                        break;   // 一帧只进行一次，避免同帧检查多个过期矩阵有误操作；
                    }
                }
            }
        }

        /// <summary>
        /// Turns a message into history. At the cap of 50, the oldest history entry leaves both the
        /// history list and m_mapLevelMsg first. The message is taken off each listed Npc's tip
        /// list for its importance, marked _IsRemove and time-stamped. It is then moved to the end
        /// of m_mapLevelMsg; removing before adding keeps only one entry. The caller must still
        /// remove it from its live bucket.
        /// </summary>
        void AddRemoveMessage(MessageData data)
        {
            if (_RemoveMessageDatas["-1"].Count >= RemoveMessageMaxCount)
            {
                m_mapLevelMsg.Remove(_RemoveMessageDatas["-1"][0]);
                _RemoveMessageDatas["-1"].RemoveAt(0);
            }

            // remove npctip
            foreach (var tid in data._ThingID)
            {
                var attr = m_mapMsgArtb[data._AttributID];
                Dictionary<Message_ImportanceLevel, List<MessageData>> tips;
                List<MessageData> lis;
                if (attr._IsShowNpcTips && _NpcMessageHead.TryGetValue(tid, out tips) && tips.TryGetValue(attr._ImportanceLevel, out lis))
                {
                    lis.Remove(data);
                }
            }
            data._Time = World.Instance.TolSecond;
            data._IsRemove = true;
            m_mapLevelMsg.Remove(data);
            m_mapLevelMsg.Add(data);
            _RemoveMessageDatas["-1"].Add(data);
            // The message box is refreshed once for every expired message.
            Wnd_MessageBox.Instance.UpdateMessage();
        }

        #endregion
        #region Add消息框，Open = Add

        /// <summary>
        /// Returns null in teach mode, in build mode, for a removal type with no case, or when
        /// creation fails. Even when CheckMessageType drops a duplicate, the new object is still
        /// returned, so OnAddMessage can still change speed and refresh the box.
        /// </summary>
        public MessageData AddMessage(int msgid, List<Thing> things = null,
            string param = null, int brannum = -1, int targetkey = 0, int other = 0)
        {
            if (GameMain.Instance.TeachMode || World.Instance.GameMode == g_emGameMode.Build)
            {
                return null;
            }

            MessageData messageData = null;
            MessageAttribute msgatrb = GetMessageAttribute(msgid);
            switch (msgatrb._RemoveType)
            {
                case Message_RemoveType.Auto: messageData = AddAutoMoveMessage(msgatrb, things, param, brannum, targetkey); break;
                case Message_RemoveType.Condition: messageData = AddConditionMoveMessage(msgatrb, things, param, brannum, targetkey); break;
                case Message_RemoveType.Lookover: messageData = AddLookOverMoveMessage(msgatrb, things, param, brannum, targetkey); break;
            }
            if (messageData != null)
            {
                // _Other is set after CheckMessageType has run, so it plays no part in duplicate
                // detection.
                messageData._Other = other;
                messageData.SetDesc();
                OnAddMessage(messageData);
            }
            return messageData;
        }
        /// <summary>
        /// Expires messages in the type list of msgid's attribute. That list holds every attribute
        /// sharing the type string, and neither branch checks _AttributID. With things given, a
        /// message matches when its thing ids equal the given ids as a set. Matched indices are
        /// collected and removed from last to first, so earlier indices stay valid; for example,
        /// [1,3] removes 3 and then 1. With null things, the whole type list goes to history.
        /// </summary>
        public void RemoveMessage(int msgid, List<Thing> things = null)
        {
            MessageAttribute msgatrb = GetMessageAttribute(msgid);
            Dictionary<string, List<MessageData>> messageDataDic = null;
            if (!m_mapMsgDatas.TryGetValue(msgatrb._RemoveType, out messageDataDic))
            {
                return;
            }
            List<MessageData> msgDatas = null;
            if (!messageDataDic.TryGetValue(msgatrb._Type, out msgDatas))
            {
                return;
            }
            List<int> deleteIndexs = new List<int>();
            List<int> thingIds = new List<int>();
            if (things != null)
            {
                thingIds.Clear();
                deleteIndexs.Clear();
                foreach (var th in things)
                {
                    thingIds.Add(th.ID);
                }

                for (int i = 0; i < msgDatas.Count; ++i)
                {
                    if (MessageMgrTools.ContrastTwoList(msgDatas[i]._ThingID, thingIds))
                    {
                        msgDatas[i]._Time = World.Instance.TolSecond;
                        AddRemoveMessage(msgDatas[i]);
                        deleteIndexs.Add(i);
                    }
                }
                for (int j = deleteIndexs.Count - 1; j >= 0; j--)
                {
                    msgDatas.RemoveAt(deleteIndexs[j]);
                }
            }
            else
            {
                for (int i = 0; i < msgDatas.Count; i++)
                {
                    msgDatas[i]._Time = World.Instance.TolSecond;
                    AddRemoveMessage(msgDatas[i]);
                }
                msgDatas.Clear();
            }
        }

        /// <summary>
        /// Like RemoveMessage, but matches on the _Other tag. Zero expires the whole type list.
        /// After each RemoveAt, i is stepped back so the element that shifted into that slot is
        /// still checked.
        /// </summary>
        public void RemoveMessageByOther(int msgid, int other = 0)
        {
            MessageAttribute msgatrb = GetMessageAttribute(msgid);
            Dictionary<string, List<MessageData>> messageDataDic = null;
            if (!m_mapMsgDatas.TryGetValue(msgatrb._RemoveType, out messageDataDic))
            {
                return;
            }
            List<MessageData> msgDatas = null;
            if (!messageDataDic.TryGetValue(msgatrb._Type, out msgDatas))
            {
                return;
            }
            if (other != 0)
            {
                List<int> deleteIndexs = new List<int>();

                for (int i = 0; i < msgDatas.Count; i++)
                {
                    if (msgDatas[i]._Other == other)
                    {
                        msgDatas[i]._Time = World.Instance.TolSecond;
                        AddRemoveMessage(msgDatas[i]);
                        msgDatas.RemoveAt(i);
                        i--;
                    }
                }
            }
            else
            {
                for (int i = 0; i < msgDatas.Count; i++)
                {
                    msgDatas[i]._Time = World.Instance.TolSecond;
                    AddRemoveMessage(msgDatas[i]);
                    msgDatas.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Expires one given message, found through its own attribute. If its bucket or type list
        /// does not exist, nothing happens and it does not go to history. It enters history before
        /// it leaves the live list.
        /// </summary>
        public void RemoveMessage(MessageData messageData)
        {
            MessageAttribute msgatrb = GetMessageAttribute(messageData._AttributID);
            Dictionary<string, List<MessageData>> messageDataDic = null;
            if (!m_mapMsgDatas.TryGetValue(msgatrb._RemoveType, out messageDataDic))
            {
                return;
            }
            List<MessageData> msgDatas = null;
            if (!messageDataDic.TryGetValue(msgatrb._Type, out msgDatas))
            {
                return;
            }

            messageData._Time = World.Instance.TolSecond;
            AddRemoveMessage(messageData);
            msgDatas.Remove(messageData);
        }


        /// <summary>
        /// Any WorldSpeed from Pause upward calls ChangeSpeed(-1). The stamp on _Time is the start
        /// point for GetTimeDes.
        /// </summary>
        void OnAddMessage(MessageData messageData)
        {
            int Sp = (int)m_mapMsgArtb[messageData._AttributID]._WorldSpeed;
            if (Sp >= (int)Message_WorldSpeed.Pause)
            {
                MainManager.Instance.ChangeSpeed(-1);
            }

            messageData._Time = World.Instance.TolSecond;
            Wnd_MessageBox.Instance.UpdateMessage();
        }
        #endregion

        #region 添加消息

        /// <summary>
        /// Builds an Auto message and hooks CheckThingConditionRemove to each Npc's
        /// MessageRemoveEven. The hook is added even if CheckMessageType later drops the message.
        /// The lifetime comes from importance. Any exception is logged and null is returned.
        /// </summary>
        MessageData AddAutoMoveMessage(MessageAttribute msgatrb, List<Thing> things, string param, int brannum, int targetkey = 0)
        {
            MessageData messageData = new MessageData();
            try
            {
                messageData._AttributID = msgatrb._ID;                                 // 消息属性
                if (things != null)
                {
                    foreach (var th in things)
                    {
                        messageData._ThingID.Add(th.ID);
                        if (th is Npc)
                        {
                           (th as Npc).MessageRemoveEven += CheckThingConditionRemove;   // Npc死亡消息可以自动移除或者无效化
                        }
                    }
                }
                messageData._Param = param;                                            // 参数
                messageData._BranNum = brannum;                                        // 小类别
                messageData._TKey = targetkey;                                         // 目标任务Key，跳转用，区域没有目标Key
                switch (msgatrb._ImportanceLevel)
                {
                    case Message_ImportanceLevel.Tip: messageData._RemoveTime = 5f; break;
                    case Message_ImportanceLevel.Notice: messageData._RemoveTime = 10f; break;
                    case Message_ImportanceLevel.Warning: messageData._RemoveTime = 15f; break;
                }

                CheckMessageType(_AutoMessageDatas, messageData);

            }catch(Exception ex)
            {
                KLog.Err(string.Format("加载自动过期信息有问题！报错：{0}", ex.Message));
                messageData = null;
            }
            return messageData;
        }

        /// <summary>
        /// Same as the Auto builder but without a lifetime; the message stays until removed by a
        /// call or by its Npcs.
        /// </summary>
        MessageData AddConditionMoveMessage(MessageAttribute msgatrb, List<Thing> things, string param, int brannum, int targetkey = 0)
        {
            MessageData messageData = new MessageData();
            try
            {
                messageData._AttributID = msgatrb._ID;                                 // 消息属性
                if (things != null)
                {
                    foreach (var th in things)
                    {
                        messageData._ThingID.Add(th.ID);
                        if (th is Npc)
                        {
                            (th as Npc).MessageRemoveEven += CheckThingConditionRemove;   // Npc死亡消息可以自动移除或者无效化
                        }
                    }
                }

                messageData._Param = param;                                            // 参数
                messageData._BranNum = brannum;                                        // 小类别
                messageData._TKey = targetkey;                                         // 目标任务Key，跳转用，区域没有目标Key

                CheckMessageType(_ConditionMessageDatas, messageData);

            }
            catch (Exception ex)
            {
                KLog.Err(string.Format("加载条件过期信息有问题！报错：{0}", ex.Message));
                messageData = null;
            }
            return messageData;
        }

        /// <summary>
        /// Same as the Condition builder, filed in the Lookover bucket.
        /// </summary>
        MessageData AddLookOverMoveMessage(MessageAttribute msgatrb, List<Thing> things, string param, int brannum, int targetkey = 0)
        {
            MessageData messageData = new MessageData();
            try
            {
                messageData._AttributID = msgatrb._ID;                                 // 消息属性
                if (things != null)
                {
                    foreach (var th in things)
                    {
                        messageData._ThingID.Add(th.ID);
                        if (th is Npc)
                        {
                            (th as Npc).MessageRemoveEven += CheckThingConditionRemove;   // Npc死亡消息可以自动移除或者无效化
                        }
                    }
                }

                messageData._Param = param;                                            // 参数
                messageData._BranNum = brannum;                                        // 小类别
                messageData._TKey = targetkey;                                         // 目标任务Key，跳转用，区域没有目标Key

                CheckMessageType(_LookoverMessageDatas, messageData);
            }
            catch (Exception ex)
            {
                KLog.Err(string.Format("加载查看移除信息有问题！报错：{0}", ex.Message));
                messageData = null;
            }
            return messageData;
        }

        /// <summary>
        /// Called with a removed Npc. Every live message that lists the Npc records its id once in
        /// _RemoveThingID. When all of a message's things are recorded, the message is expired. For
        /// example, with things [5,7], removing 5 gives 1 of 2 and the message stays; removing 7
        /// gives 2 of 2 and it expires. A message with no things never expires here.
        /// </summary>
        public void CheckThingConditionRemove(object NpcObject)
        {
            Thing thing = NpcObject as Thing;
            foreach (var dicValueMsgs in m_mapMsgDatas)// 与配置表对应，预留了查看移除类型 2
            {
                if (dicValueMsgs.Key == Message_RemoveType.Remove) continue;   // remove 不要再过一遍

                foreach (var listValueMsg in dicValueMsgs.Value)             // 区域消息公用默认转向Key -1
                {
                    for (int i = 0; i < listValueMsg.Value.Count; i++)
                    {
                        if (listValueMsg.Value[i]._ThingID.Contains(thing.ID)           // 涉及到的NPC中有死亡的
                            && !listValueMsg.Value[i]._RemoveThingID.Contains(thing.ID)) // 没被添加过死亡ID_NPC的；
                        {
                            listValueMsg.Value[i]._RemoveThingID.Add(thing.ID);
                        }
                        if (listValueMsg.Value[i]._ThingID.Count > 0 && listValueMsg.Value[i]._ThingID.Count == listValueMsg.Value[i]._RemoveThingID.Count)  // 相0背而行：避免连续交易能力低下人员的情况中ID数均等，重复添加
                        {
                            RemoveMessage(listValueMsg.Value[i]);
                        }
                    }
                }
            }
        }
        #endregion

        #region 消息方法
        /// <summary>
        /// Returns bit flags: 1 when the Npc has Notice messages, 2 for Warning, 3 for both and 0
        /// for an unknown Npc. Indexing is safe because SetNpcTips always creates both lists.
        /// </summary>
        public int GetNpcTipsShow(Thing npc)
        {
            int type = 0;
            Dictionary<Message_ImportanceLevel, List<MessageData>> tips = null;
            if (_NpcMessageHead.TryGetValue(npc.ID, out tips))
            {
                if (tips[Message_ImportanceLevel.Notice].Count > 0)
                    type += 1;

                if (tips[Message_ImportanceLevel.Warning].Count > 0)
                    type += 2;
            }
            return type;
        }

        /// <summary>
        /// Warning lines come first in red, then Notice lines in orange, each ending with a
        /// newline. GetDesc is called with its defaults, so each line is cut to the length limit.
        /// </summary>
        public string GetNpcMsgs(Npc npc)
        {
            Dictionary<Message_ImportanceLevel, List<MessageData>> tips = null;
            string msg = string.Empty;
            if (_NpcMessageHead.TryGetValue(npc.ID, out tips) && tips != null)
            {
                foreach (var tip in tips[Message_ImportanceLevel.Warning])
                {
                    msg += string.Format("[color=#FF0000]{0}[/color]\n", tip.GetDesc());
                }

                foreach (var tip in tips[Message_ImportanceLevel.Notice])
                {
                    msg += string.Format("[color=#D17300]{0}[/color]\n", tip.GetDesc());
                }
            }
            return msg;
        }

        /// <summary>
        /// Creates the type list on first use. Only a message that is actually added enters
        /// m_mapLevelMsg and gets Npc tips. Under SameR_DiffA, an existing message with things
        /// [3,4] absorbs a new one with [4,3] and is flagged new again, while a new one with [3] is
        /// added. Under Refresh, a duplicate is dropped without touching the existing message.
        /// </summary>
        void CheckMessageType(Dictionary<string, List<MessageData>> messageDataDic, MessageData data)
        {
            MessageAttribute msgatrb = GetMessageAttribute(data._AttributID);
            List<MessageData> datas = null;
            if (!messageDataDic.TryGetValue(msgatrb._Type, out datas))
            {
                datas = new List<MessageData>();
                messageDataDic[msgatrb._Type] = datas;
            }
            bool haveType = false;
            switch (msgatrb._SameType)                      // 0 相同ID同类 但不同属性消息会添加; 1 无论如何都添加；2 属性ID一致，无论NPC构造如何不添加（无意义）
            {
                case MessageMgr.Message_SameType.SameR_DiffA:
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (datas[i]._AttributID != data._AttributID)
                            continue;                                               // 属性ID值一样则被认为是同一消息
                        bool isSameThing = MessageMgrTools.ContrastTwoList(datas[i]._ThingID, data._ThingID);
                        if (isSameThing)
                        {
                            haveType = true;
                            datas[i]._IsNew = true;
                            break;
                        }
                    }
                    if (!haveType)
                    {
                        datas.Add(data);
                        m_mapLevelMsg.Add(data);
                        data._IsNew = true;
                        SetNpcTips(data);
                    }
                    break;

                case MessageMgr.Message_SameType.Add:
                    datas.Add(data);
                    data._IsNew = true;
                    m_mapLevelMsg.Add(data);
                    SetNpcTips(data);
                    break;

                case MessageMgr.Message_SameType.Refresh:    //代办型不添加是为了保证移交前消息不重复产生，代办类一般都是自动过期，消息生成保持唯一的地方主要在这里
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (datas[i]._AttributID == data._AttributID)
                        {
                            haveType = true;
                            break;
                        }
                    }
                    if (!haveType)
                    {
                        datas.Add(data);
                        m_mapLevelMsg.Add(data);
                        data._IsNew = true;
                        SetNpcTips(data);
                    }
                    break;
            }
        }

        /// <summary>
        /// Records the message for each listed thing that resolves to an Npc, and only when the
        /// attribute enables tips. The per-Npc map is created with both Notice and Warning lists.
        /// Tip and Other messages get the map but are not stored in it.
        /// </summary>
        void SetNpcTips(MessageData data)
        {
            var msgAtrb = m_mapMsgArtb[data._AttributID];
            if (msgAtrb._IsShowNpcTips)
            {
                foreach (int tid in data._ThingID)
                {
                    Thing th = ThingMgr.Instance.FindThingByID(tid);
                    if (th is Npc)
                    {
                        Dictionary<Message_ImportanceLevel, List<MessageData>> tips;
                        if (!_NpcMessageHead.TryGetValue(th.ID, out tips))
                        {
                            tips = new Dictionary<Message_ImportanceLevel, List<MessageData>>();
                            tips[Message_ImportanceLevel.Notice] = new List<MessageData>();
                            tips[Message_ImportanceLevel.Warning] = new List<MessageData>();
                            _NpcMessageHead[th.ID] = tips;
                        }
                        if (msgAtrb._ImportanceLevel == Message_ImportanceLevel.Notice || msgAtrb._ImportanceLevel == Message_ImportanceLevel.Warning)
                            tips[msgAtrb._ImportanceLevel].Add(data);
                    }
                }

            }
        }

        #endregion

        #region Clear
        /// <summary>
        /// Does nothing, so all lists and the Npc map keep their contents.
        /// </summary>
        public override void Destroy() { }
        #endregion

        #region SL
        /// <summary>
        /// Saves the same MessageData objects, live and expired together; _IsRemove tells them
        /// apart on load.
        /// </summary>
        public override void Save(SaveLoad.SL_GAME data)
        {
            data.NMsg = new SL_NMSGS();
            var s = data.NMsg;
            s.data = new List<MessageData>();
            foreach (MessageData msg in m_mapLevelMsg)
            {
                s.data.Add(msg);
            }
        }

        /// <summary>
        /// Rebuilds the lists from the save in one step, since the iterator never yields a value.
        /// Expired messages go to history until the cap, and any later ones are dropped from
        /// m_mapLevelMsg too. Live messages return to the bucket and type list of their attribute,
        /// and an unknown attribute id throws. Npc hooks and tips are left to ShowAll.
        /// </summary>
        public override IEnumerator Load(SaveLoad.SL_GAME Sdata)
        {
            SL_NMSGS nmsgs = Sdata.NMsg;
            if (nmsgs == null) yield break;
            foreach (MessageData msg in nmsgs.data)
            {
                MessageAttribute attr = m_mapMsgArtb[msg._AttributID];
                if (msg._IsRemove)
                {
                    if (_RemoveMessageDatas["-1"].Count < RemoveMessageMaxCount)
                    {
                        _RemoveMessageDatas["-1"].Add(msg);
                        m_mapLevelMsg.Add(msg);
                    }
                    continue;
                }
                List<MessageData> datas = null;
                if (!m_mapMsgDatas[attr._RemoveType].TryGetValue(attr._Type, out datas))
                {
                    datas = new List<MessageData>();
                    m_mapMsgDatas[attr._RemoveType][attr._Type] = datas;
                }
                datas.Add(msg);
                m_mapLevelMsg.Add(msg);

                // For attribute 25 from saves at or below this load version, the message is moved
                // to history if its first thing is found but not on the ground or not valid. It
                // stays in m_mapLevelMsg, and the history add here ignores the cap. The message
                // must have at least one thing id.
                if (msg._AttributID == 25 && GameWatch.Instance.LoadVersion <= 0.94951f)
                {
                    var thing = ThingMgr.Instance.FindThingByID(msg._ThingID[0]);
                    if (thing != null && (!thing.AtG || !thing.IsValid))
                    {
                        msg._IsRemove = true;
                        datas.Remove(msg);
                        _RemoveMessageDatas["-1"].Add(msg);
                    }
                }

            }
        }

        /// <summary>
        /// Rehooks the Npc removal event for every message, including expired ones, rebuilds Npc
        /// tips for live messages only, and then refreshes the box.
        /// </summary>
        public void ShowAll()
        {
            foreach (var msg in m_mapLevelMsg)
            {
                foreach (var tid in msg._ThingID)
                {
                    Thing th = ThingMgr.Instance.FindThingByID(tid);
                    if (th is Npc)
                    {
                       (th as Npc).MessageRemoveEven += CheckThingConditionRemove;
                    }
                }
                
                if (!msg._IsRemove)
                    SetNpcTips(msg);
            }

            Wnd_MessageBox.Instance.UpdateMessage();
            KLog.Dbg("加载历史消息");
        }
        #endregion
        /// <summary>
        /// Gives null for both outputs when the attribute id is unknown. The key is the attribute
        /// id followed by each thing id with no separator; for example, attribute 12 with things
        /// [3,45] gives "12345".
        /// </summary>
        public static void GetMessageInfo(MessageData data, out MessageAttribute attribute, out string key)
        {
            if (!Instance.m_mapMsgArtb.TryGetValue(data._AttributID, out attribute))
            {
                attribute = null;
                key = null;
                return;
            }
            attribute = Instance.m_mapMsgArtb[data._AttributID];
            key = data._AttributID.ToString();
            if (data._ThingID != null)
            {
                foreach (var v in data._ThingID)
                    key += v.ToString();
            }
        }
        /// <summary>
        /// Returns null for an unknown id; callers that dereference the result need the id to
        /// exist.
        /// </summary>
        public MessageAttribute GetMessageAttribute(int id)
		{
            MessageAttribute msgatrb = null;
            m_mapMsgArtb.TryGetValue(id, out msgatrb);
            return msgatrb;
        }

        #region 内部数据类

        /// <summary>
        /// One instance per table row, shared by every message created from that ID.
        /// </summary>
        public class MessageAttribute
        {
            public int _ID = -1;
            /// <summary>
            /// Format string: {0} holds the actor names (or _Param when there are no things), {1}
            /// holds _Param and {2} holds the branch text.
            /// </summary>
            public string _Content;                            /// 内容，或者说是主体，内设有//1变量/2变量/3变量
            public string _WholeContent;
            public string _TipDesc;
            public string _Type;                               /// 分类，确认存在日志队列方式，处理分歧队列方式 14-通讯台消息，不存在本表中，其他消息都写在此表，提醒门铃也写在这里
            public int _TypeLevel;
            /// <summary>
            /// Defaults to an empty array, so any _BranNum of 0 or more on a row without branches
            /// makes SetDesc log an error.
            /// </summary>
            public string[] _ContentBran = new string[0];       /// 小类分歧描述；
            public Message_ImportanceLevel _ImportanceLevel;
            public bool _IsShowNpcTips;
            public Message_RemoveType _RemoveType;
            public Message_LocationType _LocationType;
            public Message_WorldSpeed _WorldSpeed;
            public Message_SameType _SameType;
            public bool _IsOpen;                                /// 消息开关，没用到
        }
        public class MessageData
        {
            public string _Param;
            /// <summary>
            /// Counted down only for Auto messages, in seconds of unscaled time.
            /// </summary>
            public float _RemoveTime;                            /// 移除时间
            public List<int> _ThingID = new List<int>();           /// NPCID集合
            /// <summary>
            /// Filled by CheckThingConditionRemove, and compared by count with _ThingID to decide
            /// expiry.
            /// </summary>
            public List<int> _RemoveThingID = new List<int>();     /// 在_ThingID的基础上会去除死亡NPC的ID；
            public int _BranNum = -1;                          /// 分指数字;
            public int _AttributID = -1;                        /// 消息属性
            public int _TKey;                                   /// 对话等相关Key;
            public bool _IsNew = true;                          /// 消息只有新消息，Wnd提示！
            public bool _IsRemove;                              /// 是否过期
            public float _Time;                                 /// 时间
            /// <summary>
            /// Caller tag matched by RemoveMessageByOther; 0 means untagged.
            /// </summary>
            public int _Other;
            /// <summary>
            /// Cached text built by SetDesc and read by GetDesc.
            /// </summary>
            public string _Desc;
            public bool _OnlyBox;
            public MessageData()
            {
            }
            /// <summary>
            /// Builds _Desc if empty. The total is descSup plus _Desc; above the limit, _Desc loses
            /// the excess and gets "..." plus descSup. For example, an 8-char _Desc with a 4-char
            /// suffix totals 12, so 3 chars are cut and the first 5 are kept. When not cut, descSup
            /// is not appended. Keeping _Desc.Length - len non-negative requires descSup to be no
            /// longer than the limit.
            /// </summary>
            public string GetDesc(string descSup = "", bool descMax = true)
            {
                if (string.IsNullOrEmpty(_Desc))
                {
                    SetDesc();
                }
                string message = _Desc;
                if (descMax)
                {
                    int length = descSup.Length + _Desc.Length;
                    if (length > MessageMgr.Instance._massageDesMaxLenght)
                    {
                        int len = length - MessageMgr.Instance._massageDesMaxLenght;
                        message = string.Format("{0}...{1}", _Desc.Substring(0, _Desc.Length - len), descSup);
                    }
                }
                return message;
            }
            /// <summary>
            /// Picks the branch text when _BranNum is in range and logs it otherwise, leaving {2}
            /// empty. Names of things that still resolve are joined with the ideographic comma, and
            /// missing things are skipped. For example, names X and Y with _Param "P" fill {0} with
            /// "X、Y" and {1} with "P". Without things, _Param fills {0}. Null arguments format as
            /// empty text.
            /// </summary>
            public void SetDesc()
            {
                MessageAttribute msgatrb = MessageMgr.Instance.GetMessageAttribute(_AttributID);
                string branDes = null;
                if (_BranNum >= 0)
                {
                    if (_BranNum >= msgatrb._ContentBran.Length)
                    {
                        KLog.Err(string.Format("消息属性{0}存在问题", msgatrb._Content));
                    }
                    else
                    {
                        branDes = msgatrb._ContentBran[_BranNum];
                    }
                }
                if (_ThingID.Count > 0)
                {
                    List<string> ids = new List<string>();
                    foreach (var v in _ThingID)
                    {
                        Thing actor = ThingMgr.Instance.FindThingByID(v);
                        if (actor != null)
                        {
                            ids.Add(actor.GetName());
                        }
                    }

                    string actorNames = string.Join("\x3001", ids.ToArray());
                    _Desc = string.Format(msgatrb._Content, actorNames, _Param, branDes);
                }
                else
                {
                    _Desc = string.Format(msgatrb._Content, _Param, null, branDes);
                }

            }

            /// <summary>
            /// Uses the same limit on the attribute's _WholeContent, but unlike GetDesc it keeps
            /// descSup appended when the text is not cut.
            /// </summary>
            public string GetWholeContext(string descSup = "", bool descMax = true)
            {
                MessageAttribute msgatrb = MessageMgr.Instance.GetMessageAttribute(_AttributID);
                string message = msgatrb._WholeContent + descSup;
                if (descMax)
                {
                    int length = descSup.Length + msgatrb._WholeContent.Length;
                    if (length > MessageMgr.Instance._massageDesMaxLenght)
                    {
                        int len = length - MessageMgr.Instance._massageDesMaxLenght;
                        message = string.Format("{0}...{1}", msgatrb._WholeContent.Substring(0, msgatrb._WholeContent.Length - len), descSup);
                    }
                }
                return message;
            }


            /// <summary>
            /// Formats the game time elapsed since _Time, wrapped in brackets.
            /// </summary>
            public string GetTimeDes()
            {
                var tmp = GameDefine.Time2String(World.Instance.TolSecond - _Time);
                return string.Format("[{0}前]", tmp);
            }

            /// <summary>
            /// Copies every field except _IsNew, _Time and _OnlyBox. The two id lists are assigned
            /// by reference, so both objects then share the same list instances.
            /// </summary>
            public MessageData CopyValues(MessageData messageData)
            {
                _AttributID = messageData._AttributID;
                _BranNum = messageData._BranNum;
                _Desc = messageData._Desc;
                _IsRemove = messageData._IsRemove;
                _Other = messageData._Other;
                _Param = messageData._Param;
                _RemoveThingID = messageData._RemoveThingID;
                _RemoveTime = messageData._RemoveTime;
                _ThingID = messageData._ThingID;
                _TKey = messageData._TKey;
                return this;
            }
        }
        #endregion
    }
}


public static class MessageMgrTools
{
    /// <summary> 分割符的注意事项：@ , \ _ : ; = - 这些词汇不能被作为分隔符 除非特别处理 </summary>
    /// <param name="longString"> 原始字符串,及要被分割的字符串 </param>
    /// <param name="SymbolsChars"> 使用的分隔符 </param>
    public static string[] GetStringForSymbols(string longString, params char[] SymbolsChars)
    {
        // Passes straight through to String.Split, which keeps empty segments: "A__B" on '_' gives
        // "A", "", "B".
        string[] words;
        words = longString.Split(SymbolsChars);

        return words;
    }

    ///<summary> 两个List<T>比较是否一样（不考虑元素顺序）</summary>
    //   true:说两个List完全一样
    //   false:说两个list存在差异
    public static bool ContrastTwoList<T>(List<T> listfrist, List<T> listlast)
    {
        // Lists match when their counts are equal and every element of the second occurs in the
        // first; two empty lists match. Multiplicity is not compared, so [1,1,2] and [1,2,2] count
        // as equal.
        bool sameListBool = true;

        if (listfrist.Count == listlast.Count)
        {
            foreach (T _id in listlast)
            {
                if (!listfrist.Contains(_id))
                {
                    sameListBool = false;
                    break;
                }
            }
        }
        else
        {
            sameListBool = false;
        }

        return sameListBool;

    }

}

/// <summary>
/// 执行定时任务
/// </summary>
public class TimerManager
{
    /// <summary>
    /// Static, so every TimerManager shares it and each ForTime call replaces the stored Timer. The
    /// reference also keeps the current timer from being collected.
    /// </summary>
    private static Timer _Mytimer;
    private SynchronizationContext _mainThreadSynContext;//获取主线程的调度器
    private Action<System.Object> _Action;

    public TimerManager()
    {
        // Captures the context of the constructing thread, so the manager must be built on the
        // thread that should run the callbacks; where no context is set, Current is null.
        _mainThreadSynContext = SynchronizationContext.Current;//获取同步上下文对象，即主线程调度器
    }

    /// <summary>
    /// With both times left at Infinite the timer never fires. A due time with an Infinite period
    /// fires once; for example, duetime 1000 fires once after one second. The callback given here
    /// replaces any earlier one on this instance.
    /// </summary>
    public void ForTime(Action<object> callback,object state, int duetime = System.Threading.Timeout.Infinite, int period = System.Threading.Timeout.Infinite)
    {
        _Action = callback;
        _Mytimer = new Timer(TimerUp, state, duetime, period);
        
    }

    /// <summary>
    /// Runs on a thread-pool thread and queues OnConnected onto the captured context instead of
    /// calling the action directly.
    /// </summary>
    void TimerUp(object state)
    {
        //转换到主线程上去执行操作。
        _mainThreadSynContext.Post(OnConnected, state);
    }


    /// <summary>
    /// Runs on the captured context and invokes the last callback passed to ForTime with the
    /// timer's state.
    /// </summary>
    void OnConnected(object state)
    {
        _Action(state);
    }
}
