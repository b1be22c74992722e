namespace XiaWorld
{
    public enum g_emJobToilState
    {
        /// <summary>
        /// 暂停状态
        /// </summary>
        Pause,
        /// <summary>
        /// 运行状态
        /// </summary>
        Runing,
        /// <summary>
        /// 成功完成
        /// </summary>
        Succeeded,
        /// <summary>
        /// 中断
        /// </summary>
        Interrupt,
        None = Pause,   //未结束
    }

}
