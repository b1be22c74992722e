/*
 * Wraps a button from the InGame package whose children are two images and a group.
 * ConstructFromXML records them, along with the first controller, once the base button has been
 * built from XML.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_JiagouNpc_Layer : GButton
    {
        public Controller m_button;
        public GImage m_n134;
        public GImage m_n133;
        public GGroup m_n135;
        public const string URL = "ui://0xrxw6g7tx2bkh";

        public static UI_JiagouNpc_Layer CreateInstance()
        {
            return (UI_JiagouNpc_Layer)UIPackage.CreateObject("InGame", "JiagouNpc_Layer");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n134 = (GImage)GetChildAt(0);
            m_n133 = (GImage)GetChildAt(1);
            // A GGroup only arranges or hides the objects it holds and draws nothing itself.
            m_n135 = (GGroup)GetChildAt(2);
        }
    }
}
