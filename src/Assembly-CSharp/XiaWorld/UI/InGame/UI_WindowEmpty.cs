/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowEmpty : GComponent
    {
        public const string URL = "ui://0xrxw6g7doa6ki";

        public static UI_WindowEmpty CreateInstance()
        {
            return (UI_WindowEmpty)UIPackage.CreateObject("InGame", "WindowEmpty");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
