/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Place button exposing one controller and three children; all four stay null until
    /// ConstructFromXML runs.
    /// </summary>
    public class UI_BntPlace : GButton
    {
        public Controller m_PlaceKind;
        public GLoader m_icon;
        public GTextField m_title;
        public GTextField m_school;

        public const string URL = "ui://0xrxw6g7nd594g";

        public static UI_BntPlace CreateInstance()
        {
            return (UI_BntPlace)UIPackage.CreateObject("InGame", "BntPlace");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers and children are separate indexed lists, so controller 0 and child 0 are
            // different objects; reordering either list in the editor breaks these bindings.
            m_PlaceKind = GetControllerAt(0);
            m_icon = (GLoader)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_school = (GTextField)GetChildAt(2);
        }
    }
}
