namespace XiaWorld
{
    /// <summary>
    /// 背景故事阶段
    /// </summary>
    public enum g_emBackstoryGrades
    {
        Childhood = 0, //童年
    }
}
