/*
 * 21 follows MessageDef's 19 and 20 in the same table.
 */
namespace XiaWorld
{
    //提示类消息编号(Settings/Ui/NewNpcUIEvent.txt)
    public static class NoticeType
    {
        public const int Demon = 21;
    }
}
