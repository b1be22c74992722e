/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_EnterBnt : GButton
    {
        public const string URL = "ui://0xrxw6g7rvujjd";

        public static UI_EnterBnt CreateInstance()
        {
            return (UI_EnterBnt)UIPackage.CreateObject("InGame", "EnterBnt");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
