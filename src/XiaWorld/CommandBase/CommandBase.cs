/*
 * Gives each command an ID and a type name that are saved with it. The type's def is found lazily
 * from CommandMgr. Implementing ILockUnit lets a command be the holder of locks on things.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
    //命令的标识：编号与类型
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class CommandBase : ILockUnit
    {
        [JsonProperty]
        public int ID { get; set; }

        [JsonProperty]
        public string CommandType { get; set; }

        private CommandTypeDef m_def;

        public CommandTypeDef def
        {
            get
            {
                // Looked up once and cached. It stays null while CommandType is empty or no
                // CommandMgr exists, and is tried again on the next read.
                if (m_def == null && !string.IsNullOrEmpty(CommandType) && CommandMgr.Instance != null)
                    m_def = CommandMgr.Instance.GetDef(CommandType);
                return m_def;
            }
            protected set { m_def = value; }
        }

        public override string ToString()
        {
            // A CommandType of "Carry" with ID 12 gives "Carry[12]".
            return string.Format("{0}[{1}]", CommandType, ID);
        }
    }
}
