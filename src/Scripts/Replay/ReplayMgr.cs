/*
 * Collects replay commands in call order. Init publishes the singleton; Destroy clears the list
 * and unpublishes it. RecordCMD stamps each command with the world's FrameCount, or 0 when no
 * world exists, before appending it.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    //录像管理：按世界帧记录玩家的操作
    public class ReplayMgr : IManagerModule
    {
        public static ReplayMgr Instance { get; private set; }

        private List<ReplayCommand> m_lisCommands = new List<ReplayCommand>();

        /// <summary>
        /// Returns the live list, not a copy, so callers see later additions.
        /// </summary>
        public List<ReplayCommand> Commands
        {
            get { return m_lisCommands; }
        }

        public override void Init()
        {
            Instance = this;
        }

        public void RecordCMD(ReplayCommand cmd)
        {
            cmd.Frame = World.Instance != null ? World.Instance.FrameCount : 0;
            m_lisCommands.Add(cmd);
        }

        public override void Destroy()
        {
            m_lisCommands.Clear();
            Instance = null;
        }
    }
}
