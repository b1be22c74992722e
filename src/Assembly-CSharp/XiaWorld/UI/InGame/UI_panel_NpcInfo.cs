/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_panel_NpcInfo : GComponent
    {
        public GList m_n1;

        public const string URL = "ui://0xrxw6g7lfk7a9";

        public static UI_panel_NpcInfo CreateInstance()
        {
            return (UI_panel_NpcInfo)UIPackage.CreateObject("InGame", "panel_NpcInfo");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n1 = (GList)GetChildAt(0);
        }
    }
}
