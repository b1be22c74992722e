/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BangInfoLable : GLabel
    {
        public const string URL = "ui://0xrxw6g7kufsk0";

        public static UI_BangInfoLable CreateInstance()
        {
            return (UI_BangInfoLable)UIPackage.CreateObject("InGame", "BangInfoLable");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
