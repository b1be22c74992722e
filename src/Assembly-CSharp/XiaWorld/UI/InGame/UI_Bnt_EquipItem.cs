/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Bnt_EquipItem : GButton
    {
        public const string URL = "ui://0xrxw6g7k0zi4c";

        public static UI_Bnt_EquipItem CreateInstance()
        {
            return (UI_Bnt_EquipItem)UIPackage.CreateObject("InGame", "Bnt_EquipItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
