/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_UIArrow : GComponent
    {
        public Controller m_Dir;

        public const string URL = "ui://0xrxw6g7h1t8c0";

        public static UI_UIArrow CreateInstance()
        {
            return (UI_UIArrow)UIPackage.CreateObject("InGame", "UIArrow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Dir = GetControllerAt(0);
        }
    }
}
