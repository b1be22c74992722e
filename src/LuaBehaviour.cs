/*
 * A static holder only: the value starts at 0 until some caller sets it.
 */
namespace XiaWorld
{
    //Lua的公共状态：上次做Lua垃圾回收(LuaEnv.Tick)的时间
    public static class LuaBehaviour
    {
        public static float lastGCTime;
    }
}
