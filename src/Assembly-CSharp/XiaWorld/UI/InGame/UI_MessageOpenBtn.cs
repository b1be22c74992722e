/*
 * Minimal button wrapper: CreateInstance creates it from the InGame package, and ConstructFromXML
 * keeps its first controller and its single image once the base class has run.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MessageOpenBtn : GButton
    {
        public Controller m_button;
        public GImage m_n0;
        public const string URL = "ui://0xrxw6g7qp12lx";

        public static UI_MessageOpenBtn CreateInstance()
        {
            return (UI_MessageOpenBtn)UIPackage.CreateObject("InGame", "MessageOpenBtn");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n0 = (GImage)GetChildAt(0);
        }
    }
}
