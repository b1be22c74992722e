/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Bnt_EnterBang : GButton
    {
        public const string URL = "ui://0xrxw6g7puw9jx";

        public static UI_Bnt_EnterBang CreateInstance()
        {
            return (UI_Bnt_EnterBang)UIPackage.CreateObject("InGame", "Bnt_EnterBang");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
