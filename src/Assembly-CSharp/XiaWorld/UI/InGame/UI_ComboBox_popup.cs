/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ComboBox_popup : GComponent
    {
        public const string URL = "ui://0xrxw6g7hdhl7";

        public static UI_ComboBox_popup CreateInstance()
        {
            return (UI_ComboBox_popup)UIPackage.CreateObject("InGame", "ComboBox_popup");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
