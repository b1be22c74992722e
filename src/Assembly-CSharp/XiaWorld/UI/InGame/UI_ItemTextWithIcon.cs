/*
 * Typed wrapper for a button that shows text and a loaded icon. CreateInstance creates it from the
 * InGame package, and ConstructFromXML stores its controller, image, title field and loader.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ItemTextWithIcon : GButton
    {
        public Controller m_button;
        public GImage m_n109;
        public GTextField m_title;
        public GLoader m_icon;
        public const string URL = "ui://0xrxw6g77xrwaf";

        public static UI_ItemTextWithIcon CreateInstance()
        {
            return (UI_ItemTextWithIcon)UIPackage.CreateObject("InGame", "ItemTextWithIcon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n109 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            // The cast is to GLoader, so the item at index 2 must be a loader in the package
            // layout or this line throws.
            m_icon = (GLoader)GetChildAt(2);
        }
    }
}
