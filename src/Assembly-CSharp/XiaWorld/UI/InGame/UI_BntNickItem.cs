/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_BntNickItem : GButton
    {
        public GTextField m_ColdDown;
        public Transition m_t0;

        public const string URL = "ui://0xrxw6g77xrwah";

        public static UI_BntNickItem CreateInstance()
        {
            return (UI_BntNickItem)UIPackage.CreateObject("InGame", "BntNickItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_ColdDown = (GTextField)GetChildAt(0);
            m_t0 = GetTransitionAt(0);
        }
    }
}
