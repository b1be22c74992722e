/*
 * Typed wrapper for a list item button in the InGame package. After the base class builds it from
 * XML, ConstructFromXML caches its controller, its two images and its title field by index.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ListItem : GButton
    {
        public Controller m_button;
        public GImage m_n1;
        public GImage m_n2;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g7hdhl0";

        public static UI_ListItem CreateInstance()
        {
            return (UI_ListItem)UIPackage.CreateObject("InGame", "ListItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n1 = (GImage)GetChildAt(0);
            m_n2 = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
        }
    }
}
