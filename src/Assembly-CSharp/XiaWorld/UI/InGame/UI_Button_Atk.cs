/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_Atk : GButton
    {
        public Controller m_AtkMode;
        public Controller m_DefMode;

        public const string URL = "ui://0xrxw6g7xdfl9t";

        public static UI_Button_Atk CreateInstance()
        {
            return (UI_Button_Atk)UIPackage.CreateObject("InGame", "Button_Atk");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_AtkMode = GetControllerAt(0);
            m_DefMode = GetControllerAt(1);
        }
    }
}
