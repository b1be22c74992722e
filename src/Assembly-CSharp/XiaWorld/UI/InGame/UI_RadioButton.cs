/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_RadioButton : GButton
    {
        public const string URL = "ui://0xrxw6g7hdhl1b";

        public static UI_RadioButton CreateInstance()
        {
            return (UI_RadioButton)UIPackage.CreateObject("InGame", "RadioButton");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
