/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ElementProgressBar : GProgressBar
    {
        public const string URL = "ui://0xrxw6g79fbecg";

        public static UI_ElementProgressBar CreateInstance()
        {
            return (UI_ElementProgressBar)UIPackage.CreateObject("InGame", "ElementProgressBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
