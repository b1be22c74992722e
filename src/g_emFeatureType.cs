namespace XiaWorld
{
    //情况类型
    public enum g_emFeatureType
    {
        Normal = 0, //默认
        Backstory = 1, //背景
    }
}
