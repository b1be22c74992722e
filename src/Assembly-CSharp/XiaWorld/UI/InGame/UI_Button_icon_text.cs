/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_icon_text : GButton
    {
        public const string URL = "ui://0xrxw6g7hdhl1k";

        public static UI_Button_icon_text CreateInstance()
        {
            return (UI_Button_icon_text)UIPackage.CreateObject("InGame", "Button_icon_text");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
