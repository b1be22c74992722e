/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_BegIcon : GButton
    {
        public const string URL = "ui://0xrxw6g7joca7w";

        public static UI_Button_BegIcon CreateInstance()
        {
            return (UI_Button_BegIcon)UIPackage.CreateObject("InGame", "Button_BegIcon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
