namespace XiaWorld
{
    public static class FsmConst
    {
        //五行数组长度：按g_emElementKind取下标，从None到Earth
        public const int Elements = (int)g_emElementKind.Earth + 1;
    }
}
