/*
 * Base of every recorded replay action. ReplayMgr.RecordCMD stamps Frame, so subclasses set only
 * their own fields.
 */
namespace XiaWorld
{
    //一条录像操作，Frame为记录时的世界帧
    public abstract class ReplayCommand
    {
        public int Frame;
    }
}
