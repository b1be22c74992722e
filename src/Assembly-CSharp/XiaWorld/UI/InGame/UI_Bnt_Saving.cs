/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Bnt_Saving : GButton
    {
        public const string URL = "ui://0xrxw6g7xip1lh";

        public static UI_Bnt_Saving CreateInstance()
        {
            return (UI_Bnt_Saving)UIPackage.CreateObject("InGame", "Bnt_Saving");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
