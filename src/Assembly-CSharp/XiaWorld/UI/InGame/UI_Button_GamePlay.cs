/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_GamePlay : GButton
    {
        public const string URL = "ui://0xrxw6g7fqbc3z";

        public static UI_Button_GamePlay CreateInstance()
        {
            return (UI_Button_GamePlay)UIPackage.CreateObject("InGame", "Button_GamePlay");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);
        }
    }
}
