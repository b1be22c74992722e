/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Checkbox : GButton
    {
        public const string URL = "ui://0xrxw6g7hdhl1a";

        public static UI_Checkbox CreateInstance()
        {
            return (UI_Checkbox)UIPackage.CreateObject("InGame", "Checkbox");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
