/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Panel_HeadMsg : GLabel
    {
        public const string URL = "ui://0xrxw6g7qffm4v";

        public static UI_Panel_HeadMsg CreateInstance()
        {
            return (UI_Panel_HeadMsg)UIPackage.CreateObject("InGame", "Panel_HeadMsg");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
