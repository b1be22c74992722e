/*
 * Button from the InGame package that contains another button. ConstructFromXML stores two
 * controllers, an image, a text field, a graph and a nested UI_Button_iconOnly after the base
 * class builds them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_LoadLable : GButton
    {
        public Controller m_Kind;
        public Controller m_button;
        public GImage m_n108;
        public GTextField m_title;
        public GGraph m_n111;
        public UI_Button_iconOnly m_n113;
        public const string URL = "ui://0xrxw6g7i7jlbu";

        public static UI_LoadLable CreateInstance()
        {
            return (UI_LoadLable)UIPackage.CreateObject("InGame", "LoadLable");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Kind = GetControllerAt(0);
            m_button = GetControllerAt(1);
            m_n108 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_n111 = (GGraph)GetChildAt(2);
            // This cast needs the child at index 3 to have been created as UI_Button_iconOnly, not
            // as a plain GButton.
            m_n113 = (UI_Button_iconOnly)GetChildAt(3);
        }
    }
}
