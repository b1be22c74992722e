/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bnt_UpdateBig : GButton
    {
        public const string URL = "ui://0xrxw6g7rseblf";

        public static UI_bnt_UpdateBig CreateInstance()
        {
            return (UI_bnt_UpdateBig)UIPackage.CreateObject("InGame", "bnt_UpdateBig");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
