/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Message button that holds one UI_MsgIcon child and two transitions.
    /// </summary>
    public class UI_Button_GlobleMsg : GButton
    {
        public UI_MsgIcon m_n6;
        public Transition m_enter;
        public Transition m_enter2;

        public const string URL = "ui://0xrxw6g7fqbc44";

        public static UI_Button_GlobleMsg CreateInstance()
        {
            return (UI_Button_GlobleMsg)UIPackage.CreateObject("InGame", "Button_GlobleMsg");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Child 0 must be a UI_MsgIcon instance, or the cast throws.
            m_n6 = (UI_MsgIcon)GetChildAt(0);
            // Transitions form a third indexed list, separate from children and controllers;
            // m_enter is transition 0 and m_enter2 is transition 1 in the editor's order.
            m_enter = GetTransitionAt(0);
            m_enter2 = GetTransitionAt(1);
        }
    }
}
