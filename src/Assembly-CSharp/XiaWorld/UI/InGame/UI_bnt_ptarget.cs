/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bnt_ptarget : GButton
    {
        public const string URL = "ui://0xrxw6g7gtsug6";

        public static UI_bnt_ptarget CreateInstance()
        {
            return (UI_bnt_ptarget)UIPackage.CreateObject("InGame", "bnt_ptarget");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
