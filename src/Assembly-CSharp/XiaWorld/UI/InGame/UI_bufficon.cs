/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_bufficon : GButton
    {
        public GImage m_n59;
        public GTextField m_n62;

        public const string URL = "ui://0xrxw6g7ihfi3r";

        public static UI_bufficon CreateInstance()
        {
            return (UI_bufficon)UIPackage.CreateObject("InGame", "bufficon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n59 = (GImage)GetChildAt(0);
            m_n62 = (GTextField)GetChildAt(1);
        }
    }
}
