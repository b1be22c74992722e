/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_panel_WorldMap : GComponent
    {
        public GButton m_n46;

        public const string URL = "ui://0xrxw6g7md4p4e";

        public static UI_panel_WorldMap CreateInstance()
        {
            return (UI_panel_WorldMap)UIPackage.CreateObject("InGame", "panel_WorldMap");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n46 = (GButton)GetChildAt(0);
        }
    }
}
