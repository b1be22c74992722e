/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntPlaceMiWen : GButton
    {
        public const string URL = "ui://0xrxw6g7x04x4o";

        public static UI_BntPlaceMiWen CreateInstance()
        {
            return (UI_BntPlaceMiWen)UIPackage.CreateObject("InGame", "BntPlaceMiWen");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
