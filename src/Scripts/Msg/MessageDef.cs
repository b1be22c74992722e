/*
 * These numbers share one table with MsgDefine's unprefixed constants, which use 12 to 18.
 */
namespace XiaWorld
{
    //事件相关的消息编号(Settings/Ui/NewNpcUIEvent.txt)
    public static class MessageDef
    {
        public const int BagForeseePerform = 19;
        public const int GetSpawnHint = 20;
    }
}
