/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_icon : GButton
    {
        public const string URL = "ui://0xrxw6g7hdhl1f";

        public static UI_Button_icon CreateInstance()
        {
            return (UI_Button_icon)UIPackage.CreateObject("InGame", "Button_icon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
