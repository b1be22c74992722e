/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NpcInfoListItem : GButton
    {
        public const string URL = "ui://0xrxw6g7izp428";

        public static UI_NpcInfoListItem CreateInstance()
        {
            return (UI_NpcInfoListItem)UIPackage.CreateObject("InGame", "NpcInfoListItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
