/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowConsole : GComponent
    {
        public const string URL = "ui://0xrxw6g7hl5lkd";

        public static UI_WindowConsole CreateInstance()
        {
            return (UI_WindowConsole)UIPackage.CreateObject("InGame", "WindowConsole");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
