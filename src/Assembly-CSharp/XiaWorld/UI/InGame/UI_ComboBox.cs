/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ComboBox : GComboBox
    {
        public const string URL = "ui://0xrxw6g7hdhl1i";

        public static UI_ComboBox CreateInstance()
        {
            return (UI_ComboBox)UIPackage.CreateObject("InGame", "ComboBox");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
