/*
 * Button from the InGame package with two controllers, three images and a title field.
 * CreateInstance creates it, and ConstructFromXML caches all six parts after the base class has
 * built them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NormalPopupMenu_item : GButton
    {
        public Controller m_button;
        public Controller m_checked;
        public GImage m_n6;
        public GImage m_n1;
        public GImage m_n5;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g77xkaax";

        public static UI_NormalPopupMenu_item CreateInstance()
        {
            return (UI_NormalPopupMenu_item)UIPackage.CreateObject("InGame", "NormalPopupMenu_item");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers and children are read by index, so adding one ahead of these in the
            // package shifts every lookup below.
            m_button = GetControllerAt(0);
            m_checked = GetControllerAt(1);
            m_n6 = (GImage)GetChildAt(0);
            m_n1 = (GImage)GetChildAt(1);
            m_n5 = (GImage)GetChildAt(2);
            m_title = (GTextField)GetChildAt(3);
        }
    }
}
