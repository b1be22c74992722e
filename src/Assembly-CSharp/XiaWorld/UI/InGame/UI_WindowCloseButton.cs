/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowCloseButton : GButton
    {
        public const string URL = "ui://0xrxw6g7hdhl9";

        public static UI_WindowCloseButton CreateInstance()
        {
            return (UI_WindowCloseButton)UIPackage.CreateObject("InGame", "WindowCloseButton");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
