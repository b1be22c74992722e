/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_TimePanel : GComponent
    {
        public UI_MoonAndSun m_ms;
        public UI_time_inside m_n47;

        public const string URL = "ui://0xrxw6g7joca7x";

        public static UI_TimePanel CreateInstance()
        {
            return (UI_TimePanel)UIPackage.CreateObject("InGame", "TimePanel");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_ms = (UI_MoonAndSun)GetChildAt(0);
            m_n47 = (UI_time_inside)GetChildAt(1);
        }
    }
}
