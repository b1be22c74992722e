/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_TreeTriangle : GButton
    {
        public const string URL = "ui://0xrxw6g7j9ml9f";

        public static UI_TreeTriangle CreateInstance()
        {
            return (UI_TreeTriangle)UIPackage.CreateObject("InGame", "TreeTriangle");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
