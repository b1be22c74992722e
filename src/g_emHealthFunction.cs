namespace XiaWorld
{
    /// <summary>
    ///  身体功能
    /// </summary>
    public enum g_emHealthFunction
    {
        None = 0,
        Pain = 1, //疼痛
        Consciousness = 2, //意识
        Meridian = 3,    //经脉
        Movement = 4,    //移动
        Operation = 5,   //操作
        Feeling = 6,    //感觉
    }
}
