/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_NpcData2 : GButton
    {
        public const string URL = "ui://0xrxw6g7lfk7aa";

        public static UI_Button_NpcData2 CreateInstance()
        {
            return (UI_Button_NpcData2)UIPackage.CreateObject("InGame", "Button_NpcData2");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
