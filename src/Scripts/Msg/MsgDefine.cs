/*
 * Two sets of message numbers for two tables: the MSG_INDEX_ group belongs to MsgMgr and the short
 * group to MessageMgr. Similar names do not carry equal numbers. For example, MSG_INDEX_BROKEN_OK
 * is 14 but MSG_BROKEN_OK is 16, so pass each constant only to its own manager.
 */
namespace XiaWorld
{
    //消息编号：MSG_INDEX_*对应Settings/Ui/NpcUIEvent.txt(MsgMgr)，其余对应Settings/Ui/NewNpcUIEvent.txt(MessageMgr)
    public static class MsgDefine
    {
        /// <summary>
        /// The MsgMgr numbers skip 6, 7 and 9 to 11; those are not defined here.
        /// </summary>
        public const int MSG_INDEX_KILLER = 4;
        public const int MSG_INDEX_NORMAL = 5;
        public const int MSG_INDEX_MURDERER = 8;
        public const int MSG_INDEX_ENCOUNT_NECK = 12;
        public const int MSG_INDEX_BROKEN_NESK_ALERT = 13;
        public const int MSG_INDEX_BROKEN_OK = 14;
        public const int MSG_INDEX_BROKEN_FAILED = 15;
        public const int MSG_INDEX_ABATTOIR = 16;
        public const int MSG_INDEX_ZHUJIMAN = 17;
        public const int MSG_INDEX_ESOTERICA_FINISH = 18;
        public const int MSG_INDEX_APPRENTICE_ALERT = 19;

        /// <summary>
        /// MessageMgr numbers; MessageDef and NoticeType continue this table from 19.
        /// </summary>
        public const int MSG_ENCOUNT_NECK = 12;
        public const int MSG_NECK_ALERT = 13;
        public const int MSG_BROKEN_NESK = 15;
        public const int MSG_BROKEN_OK = 16;
        public const int MSG_ZHUJI_OK = 17;
        public const int MSG_APPRENTICE = 18;
    }
}
