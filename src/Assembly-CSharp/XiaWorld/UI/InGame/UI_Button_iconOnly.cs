/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_iconOnly : GButton
    {
        public GLoader m_icon;

        public const string URL = "ui://0xrxw6g7q3f724";

        public static UI_Button_iconOnly CreateInstance()
        {
            return (UI_Button_iconOnly)UIPackage.CreateObject("InGame", "Button_iconOnly");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_icon = (GLoader)GetChildAt(0);
        }
    }
}
