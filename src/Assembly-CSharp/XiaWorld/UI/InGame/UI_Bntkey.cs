/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Bntkey : GButton
    {
        public const string URL = "ui://0xrxw6g7c0eghq";

        public static UI_Bntkey CreateInstance()
        {
            return (UI_Bntkey)UIPackage.CreateObject("InGame", "Bntkey");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
