/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_cmd_icon : GButton
    {
        public const string URL = "ui://0xrxw6g7qah58s";

        public static UI_cmd_icon CreateInstance()
        {
            return (UI_cmd_icon)UIPackage.CreateObject("InGame", "cmd_icon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
