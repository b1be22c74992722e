/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntExperience : GButton
    {
        public const string URL = "ui://0xrxw6g7y9j1i1";

        public static UI_BntExperience CreateInstance()
        {
            return (UI_BntExperience)UIPackage.CreateObject("InGame", "BntExperience");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
