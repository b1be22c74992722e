/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_Priority : GButton
    {
        public const string URL = "ui://0xrxw6g7b6zr9m";

        public static UI_Button_Priority CreateInstance()
        {
            return (UI_Button_Priority)UIPackage.CreateObject("InGame", "Button_Priority");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
