/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_Target : GButton
    {
        public Controller m_Mode;

        public const string URL = "ui://0xrxw6g7bu23kc";

        public static UI_Button_Target CreateInstance()
        {
            return (UI_Button_Target)UIPackage.CreateObject("InGame", "Button_Target");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
        }
    }
}
