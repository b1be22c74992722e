namespace XiaWorld
{
    //修正器类型
    public enum g_emModifierType
    {
        Normal = 0,//基础修正器
        Area = 1,//地块修正器
    }
}
