/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_npctitle_lable : GLabel
    {
        public const string URL = "ui://0xrxw6g7l10gkn";

        public static UI_npctitle_lable CreateInstance()
        {
            return (UI_npctitle_lable)UIPackage.CreateObject("InGame", "npctitle_lable");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
