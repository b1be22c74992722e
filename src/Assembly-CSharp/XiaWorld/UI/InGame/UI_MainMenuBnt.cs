/*
 * Binds a button from the InGame package to fields for its first controller, an image and a title
 * text field. ConstructFromXML fills them once the base class has built them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MainMenuBnt : GButton
    {
        public Controller m_button;
        public GImage m_n179;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7yfwmbt";

        public static UI_MainMenuBnt CreateInstance()
        {
            return (UI_MainMenuBnt)UIPackage.CreateObject("InGame", "MainMenuBnt");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n179 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
