namespace XiaWorld
{
    /// <summary>
    /// 行为大类
    /// </summary>
    public enum g_emBehaviourKind
    {
        Need = 0,   //需求
        Work,       //工作
        Free,       //空闲
        Magic,      //法术
    }
}
