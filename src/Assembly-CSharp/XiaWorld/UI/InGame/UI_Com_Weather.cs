/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Com_Weather : GLabel
    {
        public const string URL = "ui://0xrxw6g7ggkk88";

        public static UI_Com_Weather CreateInstance()
        {
            return (UI_Com_Weather)UIPackage.CreateObject("InGame", "Com_Weather");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
