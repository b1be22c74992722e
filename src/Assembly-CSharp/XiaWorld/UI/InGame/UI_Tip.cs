/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Tip : GLabel
    {
        public const string URL = "ui://0xrxw6g7hdhl1t";

        public static UI_Tip CreateInstance()
        {
            return (UI_Tip)UIPackage.CreateObject("InGame", "Tip");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
