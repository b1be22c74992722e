/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ThingSelectItem : GButton
    {
        public const string URL = "ui://0xrxw6g7fevgbg";

        public static UI_ThingSelectItem CreateInstance()
        {
            return (UI_ThingSelectItem)UIPackage.CreateObject("InGame", "ThingSelectItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
