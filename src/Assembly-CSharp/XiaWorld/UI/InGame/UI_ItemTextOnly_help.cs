/*
 * Binds a button from the InGame package to typed fields: one controller, an image at index 0 and
 * a text field at index 1, all set in ConstructFromXML.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ItemTextOnly_help : GButton
    {
        public Controller m_button;
        public GImage m_n109;
        public GTextField m_title;
        public const string URL = "ui://0xrxw6g79fbec8";

        public static UI_ItemTextOnly_help CreateInstance()
        {
            return (UI_ItemTextOnly_help)UIPackage.CreateObject("InGame", "ItemTextOnly_help");
        }

        public override void ConstructFromXML(XML xml)
        {
            // This call must run first, because the index lookups below read the children and
            // controllers it creates.
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n109 = (GImage)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
        }
    }
}
