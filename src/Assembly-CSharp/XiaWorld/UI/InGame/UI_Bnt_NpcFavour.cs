/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Bnt_NpcFavour : GButton
    {
        public GProgressBar m_n89;

        public const string URL = "ui://0xrxw6g7jq2v2c";

        public static UI_Bnt_NpcFavour CreateInstance()
        {
            return (UI_Bnt_NpcFavour)UIPackage.CreateObject("InGame", "Bnt_NpcFavour");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n89 = (GProgressBar)GetChildAt(0);
        }
    }
}
