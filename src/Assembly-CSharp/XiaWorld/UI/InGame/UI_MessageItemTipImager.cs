/*
 * Button from the InGame package holding three images at indices 0 to 2 plus its first controller.
 * ConstructFromXML binds them to fields after the base class has built the content.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MessageItemTipImager : GButton
    {
        public Controller m_button;
        public GImage m_Notice;
        public GImage m_Tip;
        public GImage m_Erron;
        public const string URL = "ui://0xrxw6g7qp12lw";

        public static UI_MessageItemTipImager CreateInstance()
        {
            return (UI_MessageItemTipImager)UIPackage.CreateObject("InGame", "MessageItemTipImager");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_Notice = (GImage)GetChildAt(0);
            m_Tip = (GImage)GetChildAt(1);
            m_Erron = (GImage)GetChildAt(2);
        }
    }
}
