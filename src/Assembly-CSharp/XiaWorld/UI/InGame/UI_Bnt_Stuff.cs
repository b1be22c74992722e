/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Stuff button that binds one controller and four children, including a nested list.
    /// </summary>
    public class UI_Bnt_Stuff : GButton
    {
        public Controller m_Mode;
        public GLoader m_icon;
        public GTextField m_count;
        public UI_TxtFive m_Fouls;
        public GList m_n16;

        public const string URL = "ui://0xrxw6g7qah594";

        public static UI_Bnt_Stuff CreateInstance()
        {
            return (UI_Bnt_Stuff)UIPackage.CreateObject("InGame", "Bnt_Stuff");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // There is a single controller, so index 0 here is independent of the child indices
            // below.
            m_Mode = GetControllerAt(0);
            m_icon = (GLoader)GetChildAt(0);
            m_count = (GTextField)GetChildAt(1);
            // Child 2 must be a UI_TxtFive instance and child 3 a GList; the first two children
            // must also keep their editor order.
            m_Fouls = (UI_TxtFive)GetChildAt(2);
            m_n16 = (GList)GetChildAt(3);
        }
    }
}
