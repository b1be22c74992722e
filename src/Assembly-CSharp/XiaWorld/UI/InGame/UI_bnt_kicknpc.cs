/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bnt_kicknpc : GButton
    {
        public const string URL = "ui://0xrxw6g7q2bi4p";

        public static UI_bnt_kicknpc CreateInstance()
        {
            return (UI_bnt_kicknpc)UIPackage.CreateObject("InGame", "bnt_kicknpc");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
