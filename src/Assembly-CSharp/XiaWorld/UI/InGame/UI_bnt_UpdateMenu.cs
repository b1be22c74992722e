/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bnt_UpdateMenu : GButton
    {
        public const string URL = "ui://0xrxw6g7rseblg";

        public static UI_bnt_UpdateMenu CreateInstance()
        {
            return (UI_bnt_UpdateMenu)UIPackage.CreateObject("InGame", "bnt_UpdateMenu");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
