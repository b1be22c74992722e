/*
 * Wraps an NPC for Lua scripts, with fields that scripts read and write during an encounter.
 * Destroy clears the NPC, secret and place references but leaves test and jump as they are.
 */
namespace XiaWorld
{
    /// <summary>
    /// Lua脚本里的 me/him: 脚本经npc调用Npc, 奇遇脚本读写test/secret/place/jump
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class NpcLuaHelper
    {
        public Npc npc { get; private set; }
        public bool test;           // 奇遇测试中
        public SecretData secret;   // 当前奇遇的秘境
        public string place;        // 当前奇遇的地点
        public bool jump;           // 脚本要求跳过后续

        public NpcLuaHelper(Npc n)
        {
            npc = n;
        }

        public void Destroy()
        {
            npc = null;
            secret = null;
            place = null;
        }
    }
}
