/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_TimePlanLable : GButton
    {
        public Controller m_Kind;
        public GTextField m_n112;

        public const string URL = "ui://0xrxw6g7v4kf33";

        public static UI_TimePlanLable CreateInstance()
        {
            return (UI_TimePlanLable)UIPackage.CreateObject("InGame", "TimePlanLable");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Kind = GetControllerAt(0);
            m_n112 = (GTextField)GetChildAt(0);
        }
    }
}
