/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_Button_NpcData : GButton
    {
        public GImage m_plus;

        public const string URL = "ui://0xrxw6g7b6zr9r";

        public static UI_Button_NpcData CreateInstance()
        {
            return (UI_Button_NpcData)UIPackage.CreateObject("InGame", "Button_NpcData");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_plus = (GImage)GetChildAt(0);
        }
    }
}
