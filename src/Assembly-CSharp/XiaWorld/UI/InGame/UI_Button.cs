/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button : GButton
    {
        public const string URL = "ui://0xrxw6g7hdhl18";

        public static UI_Button CreateInstance()
        {
            return (UI_Button)UIPackage.CreateObject("InGame", "Button");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
