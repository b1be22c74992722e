/*
 * Button from the InGame package with four controllers, two images, a UI_TreeTriangle, a
 * UI_MessageItemTipImager, a text field and one transition. ConstructFromXML caches them all once
 * the base class has built the content, so callers can set states and play the transition through
 * fields.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MessageItem : GButton
    {
        public Controller m_Mode;
        public Controller m_Layer;
        public Controller m_button;
        public Controller m_Open;
        public GImage m_n9;
        public GImage m_n10;
        public UI_TreeTriangle m_ChildFlag;
        public UI_MessageItemTipImager m_n4;
        public GTextField m_n6;
        public Transition m_remind;
        public const string URL = "ui://0xrxw6g7qp12ly";

        public static UI_MessageItem CreateInstance()
        {
            return (UI_MessageItem)UIPackage.CreateObject("InGame", "MessageItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_Layer = GetControllerAt(1);
            m_button = GetControllerAt(2);
            m_Open = GetControllerAt(3);
            m_n9 = (GImage)GetChildAt(0);
            m_n10 = (GImage)GetChildAt(1);
            m_ChildFlag = (UI_TreeTriangle)GetChildAt(2);
            m_n4 = (UI_MessageItemTipImager)GetChildAt(3);
            m_n6 = (GTextField)GetChildAt(4);
            // Transitions have their own index list, and transition 0 is the first one defined on
            // this component.
            m_remind = GetTransitionAt(0);
        }
    }
}
