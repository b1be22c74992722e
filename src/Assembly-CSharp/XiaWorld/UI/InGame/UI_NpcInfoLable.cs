/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NpcInfoLable : GLabel
    {
        public const string URL = "ui://0xrxw6g7lfk7a8";

        public static UI_NpcInfoLable CreateInstance()
        {
            return (UI_NpcInfoLable)UIPackage.CreateObject("InGame", "NpcInfoLable");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
