/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_DamageInfoListItem : GButton
    {
        public const string URL = "ui://0xrxw6g7lfk7ad";

        public static UI_DamageInfoListItem CreateInstance()
        {
            return (UI_DamageInfoListItem)UIPackage.CreateObject("InGame", "DamageInfoListItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
