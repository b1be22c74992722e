namespace XiaWorld
{
    /// <summary>
    /// NPC状态消息ID(Npc开头的为头顶气泡MsgMgr的ID,其余为MessageMgr的消息ID)
    /// </summary>
    public enum g_emBubbleMsg
    {
        NpcNightmare = 1,   //做噩梦
        NpcSad = 2,         //心情低落
        NpcTVLow = 3,       //心境不稳
        NpcTVGood = 4,      //心境良好

        Nightmare = 101,    //做噩梦
        Sad = 102,          //心情低落
        TVLow = 103,        //心境不稳
        TVGood = 104,       //心境良好
    }
}
