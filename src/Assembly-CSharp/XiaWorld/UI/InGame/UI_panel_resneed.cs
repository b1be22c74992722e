/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_panel_resneed : GComponent
    {
        public GList m_n77;

        public const string URL = "ui://0xrxw6g7j9ml9a";

        public static UI_panel_resneed CreateInstance()
        {
            return (UI_panel_resneed)UIPackage.CreateObject("InGame", "panel_resneed");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n77 = (GList)GetChildAt(0);
        }
    }
}
