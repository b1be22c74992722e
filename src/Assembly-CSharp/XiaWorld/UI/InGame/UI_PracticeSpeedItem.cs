/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_PracticeSpeedItem : GLabel
    {
        public Controller m_Mode;

        public const string URL = "ui://0xrxw6g7tvk1aq";

        public static UI_PracticeSpeedItem CreateInstance()
        {
            return (UI_PracticeSpeedItem)UIPackage.CreateObject("InGame", "PracticeSpeedItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
        }
    }
}
