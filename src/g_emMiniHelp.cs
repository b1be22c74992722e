namespace XiaWorld
{
    /// <summary>
    /// 小提示ID(UILogicMgr.ShowMiniHelp)
    /// </summary>
    public enum g_emMiniHelp
    {
        Sad = 1,            //心情低落
        NegativeTime = 2,   //心境不稳
    }
}
