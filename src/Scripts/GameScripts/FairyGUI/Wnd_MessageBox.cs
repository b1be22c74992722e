/*
 * Shows game messages in two virtual lists: a slide-out message box and the message column on the
 * main game screen. UpdateMessage rebuilds message groups from MessageMgr.Instance.m_mapLevelMsg
 * through AddMessageItem, and ShowMessageItem flattens them into a list and sets numItems. Only
 * the list that matches the static _IsOpen flag is filled, and only that list renders, through
 * OnRenderItem. Child rows are pooled in MsgItemCache and reused across renders. OnInit must run
 * before UpdateMessage, because it creates the per-level dictionaries that the rebuild clears and
 * fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Wnd_MessageBox : Window
{
    private static Wnd_MessageBox _Instance;

    private UI_MessageWindowBox _MessageWindowBox;
    private UI_WindowGameMain _GameMainUIInfo;

    /// <summary>
    /// A group of messages that share one attribute type; AddMessageItem inserts at index 0, so
    /// messageDatas holds the newest message first.
    /// </summary>
    public class MessageItemData
    {
        public bool _isOpen;
        public bool _isNew;
        public bool _isHead;
        public List<MessageMgr.MessageData> messageDatas = new List<MessageMgr.MessageData>();        //相同消息集合
    }
    /// <summary>
    /// Filled by ShowMessageItem in dictionary enumeration order (level, then type), with the
    /// expired group appended last.
    /// </summary>
    private List<MessageItemData> box_MessageItems = new List<MessageItemData>();        //消息盒子显示列表
    private List<MessageItemData> side_MessageItems = new List<MessageItemData>();       //游戏主界面显示列表
    /// <summary>
    /// One shared group that collects every message flagged _IsRemove; it is listed only in the
    /// box, under an "expired messages" header.
    /// </summary>
    private MessageItemData m_RemoveMessage = new MessageItemData();                     //过期消息

    /// <summary>
    /// Keyed by importance level, then by the attribute's _Type string. OnInit creates only the
    /// Warning, Notice and Tip levels, so any attribute with another level would make the indexer
    /// in AddMessageItem throw.
    /// </summary>
    private Dictionary<MessageMgr.Message_ImportanceLevel, Dictionary<string, MessageItemData>> 
        box_MessageItemDic = new Dictionary<MessageMgr.Message_ImportanceLevel, Dictionary<string, MessageItemData>>();
    private Dictionary<MessageMgr.Message_ImportanceLevel, Dictionary<string, MessageItemData>> 
        side_MessageItemDic = new Dictionary<MessageMgr.Message_ImportanceLevel, Dictionary<string, MessageItemData>>();

    /// <summary>
    /// Static, toggled by OpenMessageBox. It decides which dictionaries AddMessageItem fills and
    /// which render callback is allowed to draw.
    /// </summary>
    private static bool _IsOpen = false;
    /// <summary>
    /// Expansion state of the expired group, shared by both lists and toggled in OnOpenItem.
    /// </summary>
    private bool _IsOpenRemoveMessage = false;
    /// <summary>
    /// Both positions are placeholders until OnInit reads the real ones from the component.
    /// </summary>
    private Vector3 _ClosePosition = new Vector3(-247, 215, 0);
    private Vector3 _OpenPosition = new Vector3(0, 215, 0);


    /// <summary>
    /// Pool of detached child rows, recycled by OnRenderItem and disposed in Dispose.
    /// </summary>
    private Queue<UI_MessageItem> MsgItemCache = new Queue<UI_MessageItem>();

    public Wnd_MessageBox()
    {

    }

    public static Wnd_MessageBox Instance
    {
        get
        {
            return UILogicMgr.GetWindow<Wnd_MessageBox>();
        }
    }

    /// <summary>
    /// Uses an existing component of the main game UI as the content pane instead of creating one.
    /// Each list's data is set to true, and OnRenderItem reads it as the "may fold" flag. The
    /// renderer is assigned before SetVirtual, so only visible rows are built.
    /// </summary>
    protected override void OnInit()
    {
        _GameMainUIInfo = Wnd_GameMain.Instance.UIInfo;
        _MessageWindowBox = Wnd_GameMain.Instance.UIInfo.m_n108;
        
        contentPane = _MessageWindowBox;
        _MessageWindowBox.m_n2.itemRenderer = MessageWindowBoxOnRenderItem;
        _MessageWindowBox.m_n2.scrollItemToViewOnClick = false;
        _MessageWindowBox.m_n2.needChangeScrollPos = false;
        _MessageWindowBox.m_n2.data = true;
        _MessageWindowBox.m_n2.SetVirtual();
        
        _GameMainUIInfo.m_msg.itemRenderer = GameMainUIInfoOnRenderItem;
        _GameMainUIInfo.m_msg.scrollItemToViewOnClick = false;
        _GameMainUIInfo.m_msg.opaque = false;
        _GameMainUIInfo.m_msg.needChangeScrollPos = false;
        _GameMainUIInfo.m_msg.data = true;
        _GameMainUIInfo.m_msg.SetVirtual();

        // The closed position is wherever the component was laid out; the open position keeps its
        // y and z and slides it to x = 0.
        _ClosePosition = _MessageWindowBox.position;
        _OpenPosition = new Vector3(0, _ClosePosition.y, _ClosePosition.z);
        
        _MessageWindowBox.m_n5.onClick.Add(OpenMessageBox);

        box_MessageItemDic[MessageMgr.Message_ImportanceLevel.Warning] = new Dictionary<string, MessageItemData>();
        box_MessageItemDic[MessageMgr.Message_ImportanceLevel.Notice] = new Dictionary<string, MessageItemData>();
        box_MessageItemDic[MessageMgr.Message_ImportanceLevel.Tip] = new Dictionary<string, MessageItemData>();
        side_MessageItemDic[MessageMgr.Message_ImportanceLevel.Warning] = new Dictionary<string, MessageItemData>();
        side_MessageItemDic[MessageMgr.Message_ImportanceLevel.Notice] = new Dictionary<string, MessageItemData>();
        side_MessageItemDic[MessageMgr.Message_ImportanceLevel.Tip] = new Dictionary<string, MessageItemData>();
    }

    /// <summary>
    /// Each callback draws only while its list is the active one, because only that list's items
    /// were rebuilt by the last UpdateMessage.
    /// </summary>
    private void MessageWindowBoxOnRenderItem(int index, GObject item)
    {
        if (_IsOpen)
        {
            OnRenderItem(index, item, (bool)_MessageWindowBox.m_n2.data, box_MessageItems, false);
        }
    }

    private void GameMainUIInfoOnRenderItem(int index, GObject item)
    {
        if (!_IsOpen)
        {
            OnRenderItem(index, item, (bool)_GameMainUIInfo.m_msg.data, side_MessageItems, true);
        }
    }

    /// <summary>
    /// Hands back a pooled row, made visible again, or creates a new MessageItem from the InGame
    /// package when the pool is empty.
    /// </summary>
    UI_MessageItem GetMessageItem()
    {
        if (MsgItemCache.Count > 0)
        {
            UI_MessageItem item = MsgItemCache.Dequeue();
            item.visible = true;
            return item;
        }
        else
        {
            UI_MessageItem item = UIPackage.CreateObject("InGame", "MessageItem").asCom as UI_MessageItem;
            return item;
        }
    }

    /// <summary>
    /// Resets the icon block to its default state (block shown, all three level icons hidden) and
    /// hides the row, so a reused row starts clean.
    /// </summary>
    void MessageItemPush(UI_MessageItem item)
    {
        MsgItemCache.Enqueue(item);
        item.m_n4.visible = true;
        item.m_n4.m_Tip.visible = false;
        item.m_n4.m_Erron.visible = false;
        item.m_n4.m_Notice.visible = false;
        item.visible = false;
    }

    /// <summary>
    /// Virtual lists reuse components, so every row left from earlier data is first returned to the
    /// pool and removed. The group is then laid out in one of three ways: the expired-group header,
    /// separate rows, or a folded header with optional children. A group with no messages leaves
    /// the component as it is.
    /// </summary>
    private void OnRenderItem(int index, GObject item, bool isFold, List<MessageItemData> MessageItems, bool isMainUI)
    {
        var _messageItemData = MessageItems[index];
        UI_MessageComponent _component = item as UI_MessageComponent;

        if (_messageItemData.messageDatas.Count == 0)
        {
            return;
        }
        // The newest message stands for the whole group: its attribute decides the tooltip and the
        // fold state, and the header shows its text.
        var _messageData = _messageItemData.messageDatas[0];
        MessageMgr.MessageAttribute _messageAttribute;
        string _showDec;
        MessageMgr.GetMessageInfo(_messageData, out _messageAttribute, out _showDec);

        foreach (var _item in _component.m_n2.GetChildren())
        {
            UI_MessageItem MsgItem = _item as UI_MessageItem;
            MessageItemPush(MsgItem);
        }
        foreach (var _item in _component.m_n3.GetChildren())
        {
            UI_MessageItem MsgItem = _item as UI_MessageItem;
            MessageItemPush(MsgItem);
        }
        _component.m_n2.RemoveChildren();
        _component.m_n3.RemoveChildren();
        _component.m_n3.opaque = false;

        UI_MessageItem uI_MessageItem = _component.m_n1;
        uI_MessageItem.m_Mode.selectedIndex = isMainUI ? 1 : 0;
        // The child marker shows at three or more messages, the same threshold at which a group
        // may fold.
        uI_MessageItem.m_ChildFlag.visible = _messageItemData.messageDatas.Count >= 3;
        uI_MessageItem.data = _messageItemData;
        
        uI_MessageItem.onClick.Add(OnOpenItem);
        uI_MessageItem.onRightClick.Add(OnRightItem);
        uI_MessageItem.tooltips = _messageAttribute._TipDesc;
        // Starts at header height; the branches below grow the component to fit whatever rows they
        // add.
        _component.SetSize(_component.width, uI_MessageItem.height);

        // Expired group: the header hides its level icons and shows the count. When it is
        // expanded, every message is listed under it, and the height becomes the children's height
        // plus the header's.
        if (_messageData._IsRemove)
        {
            uI_MessageItem.visible = true;
            uI_MessageItem.m_n4.visible = false;
            uI_MessageItem.m_n6.text = string.Format("过期消息({0})", _messageItemData.messageDatas.Count);
            uI_MessageItem.m_Open.selectedIndex = _IsOpenRemoveMessage ? 1 : 0;

            if (_IsOpenRemoveMessage)
            {
                for (int i = 0; i < _messageItemData.messageDatas.Count; i++)
                {
                    var childItem = GetMessageItem();
                    _component.m_n3.AddChild(childItem);
                    childItem.m_Mode.selectedIndex = isMainUI ? 1 : 0;
                    SetData(_messageAttribute, childItem, _messageItemData.messageDatas[i]);
                    SetShow(_messageItemData.messageDatas[i], childItem, isChild: true);
                }
                _component.m_n3.ResizeToFit(_component.m_n3.GetChildren().Length);
                _component.SetSize(_component.width, _component.m_n3.height + _component.m_n1.height);
            }
            return;
        }

        // With fewer than three messages, or when the list's fold flag is false, the header is
        // hidden and each message gets its own row. The rows are stacked at a pitch of the header
        // height plus the list's lineGap. For example, with height 30 and gap 2, three rows sit at
        // offsets 0, 32 and 64, and _tmpV = 32 × 3 − 2 = 94.
        if (_messageItemData.messageDatas.Count < 3 || !isFold)
        {
            uI_MessageItem.visible = false;
            _component.m_n3.ResizeToFit(_component.m_n3.GetChildren().Length);
            int _lineGap = (isMainUI ? _GameMainUIInfo.m_msg.lineGap :
                _MessageWindowBox.m_n2.lineGap);
            // Uses _component.height as set at header height above; m_n3 is empty here, so its
            // resized height adds nothing.
            float _tmpV = (_component.height + _lineGap) * _messageItemData.messageDatas.Count - _lineGap;
            for (int i = 0; i < _messageItemData.messageDatas.Count; i++)
            {
                var childItem = GetMessageItem();
                _component.m_n2.AddChild(childItem);
                childItem.m_Mode.selectedIndex = isMainUI ? 1 : 0;
                childItem.SetPosition(uI_MessageItem.x, _component.m_n2.y + ((_component.height + _lineGap)) * i,uI_MessageItem.z);
                SetData(_messageAttribute, childItem, _messageItemData.messageDatas[i]);
                SetShow(_messageItemData.messageDatas[i], childItem);
            }
            _component.SetSize(_component.width, _component.m_n3.height + _tmpV);
        }
        else
        {
            // Folded group: the header text ends with the count, as in "(5)". The open state lives
            // on the shared MessageAttribute, so a toggle shows on both lists, which are both
            // refreshed by OnOpenItem.
            uI_MessageItem.visible = true;
            uI_MessageItem.m_n6.text = _messageData.GetWholeContext(string.Format("({0})", _messageItemData.messageDatas.Count), true);
            uI_MessageItem.m_Open.selectedIndex = _messageAttribute._IsOpen ? 1 : 0;

            // Passing the group makes the reminder animation clear _IsNew on every message in it,
            // not just the newest one.
            SetShow(_messageData, uI_MessageItem, _messageItemData);
            // true selects the whole-context text in TooltipsData.
            uI_MessageItem.SetTooltip(TooltipsData, new object[] { _messageData, true });

            if (_messageAttribute._IsOpen)
            {
                for (int i = 0; i < _messageItemData.messageDatas.Count; i++)
                {
                    var childItem = GetMessageItem();
                    _component.m_n3.AddChild(childItem);
                    childItem.m_Mode.selectedIndex = isMainUI ? 1 : 0;
                    SetData(_messageAttribute, childItem, _messageItemData.messageDatas[i]);
                    SetShow(_messageItemData.messageDatas[i], childItem,isChild:true);
                }
            }
            _component.m_n3.ResizeToFit(_component.m_n3.GetChildren().Length);
            _component.SetSize(_component.width, _component.m_n3.height + _component.m_n1.height);
        }
    }

    /// <summary>
    /// Pooled rows are detached from the display tree, so they are disposed here explicitly before
    /// the window's own disposal.
    /// </summary>
    public override void Dispose()
    {
        while (MsgItemCache.Count > 0)
        {
            var item = MsgItemCache.Dequeue();
            item.Dispose();
        }
        base.Dispose();
    }
    /// <summary>
    /// Binds one message to a row. data3 is reset to 0 because LookAtMsgThings uses it as the
    /// cursor into _ThingID. isTip false makes the tooltip use GetDesc.
    /// </summary>
    private void SetData(MessageMgr.MessageAttribute attribute, UI_MessageItem uI_MessageItem, MessageMgr.MessageData message, bool isTip = false)
    {
        uI_MessageItem.data = message;
        uI_MessageItem.data3 = 0;
        uI_MessageItem.onClick.Add(OnLeftClickItem);
        uI_MessageItem.onRightClick.Add(OnRightClickItem);

        uI_MessageItem.SetTooltip(TooltipsData, new object[] { message, isTip });

        uI_MessageItem.m_n6.text = message.GetDesc(string.Empty, true);
    }

    /// <summary>
    /// arg2 is the object array given to SetTooltip: the message and a flag. The flag picks
    /// whole-context or short description text, and the attribute's _TipDesc from m_mapMsgArtb is
    /// appended on a new line.
    /// </summary>
    private string TooltipsData(GObject arg1, object arg2)
    {
        object[] _args = arg2 as object[];
        var message = _args[0] as MessageMgr.MessageData;
        string _data = null;
        if ((bool)_args[1])
        {
            _data = string.Format("{0}{1}\n{2}", message.GetTimeDes(), message.GetWholeContext(string.Empty, false), MessageMgr.Instance.m_mapMsgArtb[message._AttributID]._TipDesc);
        }
        else
        {
            _data = string.Format("{0}{1}\n{2}", message.GetTimeDes(), message.GetDesc(string.Empty, false), MessageMgr.Instance.m_mapMsgArtb[message._AttributID]._TipDesc);
        }
        return _data;
    }

    /// <summary>
    /// Non-child rows get exactly one level icon. Child rows skip that step and keep their icon
    /// block as it already is.
    /// </summary>
    public void SetShow(MessageMgr.MessageData message, UI_MessageItem messageitem, MessageItemData itemdata = null, bool isChild = false)
    {
        if (!isChild)
        {
            messageitem.m_n4.visible = true;
            messageitem.m_n4.m_Tip.visible = false;
            messageitem.m_n4.m_Erron.visible = false;
            messageitem.m_n4.m_Notice.visible = false;

            switch (MessageMgr.Instance.m_mapMsgArtb[message._AttributID]._ImportanceLevel)
            {
                case MessageMgr.Message_ImportanceLevel.Tip:
                    messageitem.m_n4.m_Tip.visible = true;
                    break;
                case MessageMgr.Message_ImportanceLevel.Notice:
                    messageitem.m_n4.m_Notice.visible = true;
                    break;
                case MessageMgr.Message_ImportanceLevel.Warning:
                    messageitem.m_n4.m_Erron.visible = true;
                    break;
            }
        }

        // The reminder plays once per message, since _IsNew is cleared right after it starts.
        if (message._IsNew && messageitem.m_n4.visible)
        {
            messageitem.GetTransition("remind").Play();
            message._IsNew = false;

            if (itemdata != null)
            {
                foreach (var mes in itemdata.messageDatas)
                {
                    mes._IsNew = false;
                }
            }
        }
    }

    /// <summary>
    /// Right-clicking a group header marks all of its messages _OnlyBox. The rebuild then leaves
    /// them out of the side list, though they remain in the box.
    /// </summary>
    private void OnRightItem(EventContext context)
    {
        var sender = context.sender as GObject;
        var data = sender.data as MessageItemData;
        for (int i = 0; i < data.messageDatas.Count; i++)
        {
            data.messageDatas[i]._OnlyBox = true;
        }
        UpdateMessage();
    }

    /// <summary>
    /// The expired group toggles the window-wide flag; any other group toggles its attribute's
    /// _IsOpen. Both lists are refreshed so their components render again.
    /// </summary>
    private void OnOpenItem(EventContext context)
    {
        var sender = context.sender as GObject;
        var data = sender.data as MessageItemData;
        var Modelatb = data.messageDatas[0];
        MessageMgr.MessageAttribute _messageAttribute;
        string _showDec;
        MessageMgr.GetMessageInfo(Modelatb, out _messageAttribute, out _showDec);

        if (Modelatb._IsRemove)
        {
            _IsOpenRemoveMessage = !_IsOpenRemoveMessage;
        }
        else
        {
            _messageAttribute._IsOpen = !_messageAttribute._IsOpen;
        }
        _MessageWindowBox.m_n2.RefreshVirtualList();
        _GameMainUIInfo.m_msg.RefreshVirtualList();
    }

    private void OnLeftClickItem(EventContext context)
    {
        var sender = context.sender as GObject;
        LookAtMsgThings(sender);
    }

    /// <summary>
    /// Hides a single message from the side list. If its attribute's remove type is Lookover, the
    /// message is also removed from MessageMgr before the rebuild.
    /// </summary>
    private void OnRightClickItem(EventContext context)
    {
        var sender = context.sender as GObject;
        var message = sender.data as MessageMgr.MessageData;
        MessageMgr.MessageAttribute messageAttribute;
        string message2;
        MessageMgr.GetMessageInfo(message, out messageAttribute, out message2);

        message._OnlyBox = true;

        if (messageAttribute._RemoveType == MessageMgr.Message_RemoveType.Lookover)
        {
            MessageMgr.Instance.RemoveMessage(message);
        }

        UpdateMessage();
    }

    /// <summary>
    /// A positive _TKey takes priority and moves the camera straight to that key. Otherwise each
    /// click steps through _ThingID using data3 as the cursor: with three IDs, clicks focus indexes
    /// 0, 1, 2, then wrap back to 0.
    /// </summary>
    public void LookAtMsgThings(GObject _MessageItem)
    {
        var message_data = _MessageItem.data as MessageMgr.MessageData;
        // Returns when the row carries no MessageData, such as a group header holding a
        // MessageItemData.
        if (message_data == null)
        {
            return;
        }

        MessageMgr.MessageAttribute messageAttribute;
        string message2;
        MessageMgr.GetMessageInfo(message_data, out messageAttribute, out message2);

        if (message_data._TKey > 0)
        {
            MapCamera.Instance.LookKey(message_data._TKey);
        }
        else if (message_data._ThingID.Count > 0)
        {
            Thing thing = ThingMgr.Instance.FindThingByID(message_data._ThingID[(int)_MessageItem.data3]);
            // The thing must be on the ground, not hidden and valid. Selection is skipped in
            // IndividualCommand mode, but the camera still moves.
            if (thing != null && thing.AtG && !thing.IsHide && thing.IsValid)
            {
                if (UILogicMgr.Instance.GetCurMode().Mode != g_emUILogicMode.IndividualCommand)
                {
                    var ulm_Select = UILogicMode_Select.Instance;
                    ulm_Select.SelectThing(thing);
                }
                MapCamera.Instance.LookKey(thing.Key);
            }
            // The cursor advances even when the thing is missing or not shown, so the next click
            // tries the next ID.
            if ((int)_MessageItem.data3 < message_data._ThingID.Count - 1)
            {
                _MessageItem.data3 = (int)_MessageItem.data3 + 1;
            }
            else
            {
                _MessageItem.data3 = 0;
            }
        }
    }

    /// <summary>
    /// Slides the box over 0.2 seconds, then rebuilds, because AddMessageItem routes messages by
    /// _IsOpen.
    /// </summary>
    private void OpenMessageBox(EventContext context)
    {
        _IsOpen = !_IsOpen;
        if (_IsOpen)
        {
            _MessageWindowBox.TweenMove(_OpenPosition, 0.2f);
        }
        else
        {
            _MessageWindowBox.TweenMove(_ClosePosition, 0.2f);
        }
        UpdateMessage();
    }

    /// <summary>
    /// Full rebuild: every dictionary, list and the expired group are cleared, then every message
    /// in m_mapLevelMsg is re-added in that collection's order.
    /// </summary>
    public void UpdateMessage()
    {
        if (Instance._MessageWindowBox == null)
        {
            return;
        }
        box_MessageItemDic[MessageMgr.Message_ImportanceLevel.Warning].Clear();
        box_MessageItemDic[MessageMgr.Message_ImportanceLevel.Notice].Clear();
        box_MessageItemDic[MessageMgr.Message_ImportanceLevel.Tip].Clear();
        side_MessageItemDic[MessageMgr.Message_ImportanceLevel.Warning].Clear();
        side_MessageItemDic[MessageMgr.Message_ImportanceLevel.Notice].Clear();
        side_MessageItemDic[MessageMgr.Message_ImportanceLevel.Tip].Clear();
        box_MessageItems.Clear();
        side_MessageItems.Clear();
        m_RemoveMessage.messageDatas.Clear();

        foreach (var message in MessageMgr.Instance.m_mapLevelMsg)
        {
            AddMessageItem(message);
        }

        ShowMessageItem();
    }
    /// <summary>
    /// Setting numItems makes the virtual list call its renderer for the visible rows. The inactive
    /// list's numItems is left unchanged.
    /// </summary>
    private void ShowMessageItem()
    {
        if (_IsOpen)
        {
            foreach (var messageitemdatas in box_MessageItemDic)
            {
                foreach (var messageitemdata in messageitemdatas.Value)
                {
                    box_MessageItems.Add(messageitemdata.Value);
                }
            }
            if (m_RemoveMessage.messageDatas.Count > 0)
            {
                box_MessageItems.Add(m_RemoveMessage);
            }
            Instance._MessageWindowBox.m_n2.numItems = box_MessageItems.Count;
        }
        else
        {
            foreach (var messageitemdatas in side_MessageItemDic)
            {
                foreach (var messageitemdata in messageitemdatas.Value)
                {
                    side_MessageItems.Add(messageitemdata.Value);
                }
            }
            Instance._GameMainUIInfo.m_msg.numItems = side_MessageItems.Count;
        }
    }

    /// <summary>
    /// Routes a message: expired messages go to the shared expired group whatever the state; while
    /// the box is open, others go to the box groups; while it is closed, only messages without
    /// _OnlyBox go to the side groups. The group's _isNew follows the message added last.
    /// </summary>
    private void AddMessageItem(MessageMgr.MessageData data)
    {
        MessageMgr.MessageAttribute messageAttribute;
        string message;
        MessageMgr.GetMessageInfo(data, out messageAttribute, out message);

        MessageItemData tmp;
        MessageItemData tmp2;

        if (data._IsRemove)
        {
            m_RemoveMessage.messageDatas.Insert(0, data);
        }
        else if (_IsOpen)
        {
            if (!box_MessageItemDic[messageAttribute._ImportanceLevel].TryGetValue(messageAttribute._Type, out tmp))
            {
                tmp = new MessageItemData();
                box_MessageItemDic[messageAttribute._ImportanceLevel][messageAttribute._Type] = tmp;
            }
            tmp.messageDatas.Insert(0, data);
            tmp._isNew = data._IsNew;
        }
        else if (!data._OnlyBox)
        {
            if (!side_MessageItemDic[messageAttribute._ImportanceLevel].TryGetValue(messageAttribute._Type, out tmp2))
            {
                tmp2 = new MessageItemData();
                side_MessageItemDic[messageAttribute._ImportanceLevel][messageAttribute._Type] = tmp2;
            }
            tmp2.messageDatas.Insert(0, data);
            tmp2._isNew = data._IsNew;
        }
    }
}
