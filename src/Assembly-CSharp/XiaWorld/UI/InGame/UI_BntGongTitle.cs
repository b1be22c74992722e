/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntGongTitle : GButton
    {
        public const string URL = "ui://0xrxw6g7fevgb6";

        public static UI_BntGongTitle CreateInstance()
        {
            return (UI_BntGongTitle)UIPackage.CreateObject("InGame", "BntGongTitle");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
