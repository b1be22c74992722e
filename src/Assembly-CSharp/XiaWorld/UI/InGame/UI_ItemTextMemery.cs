/*
 * Gives typed access to one button from the InGame package. CreateInstance asks UIPackage for the
 * item by package and item name. ConstructFromXML then caches the first controller and children 0
 * to 4 in fields, once the base class has built them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ItemTextMemery : GButton
    {
        public Controller m_button;
        public GImage m_n113;
        public GImage m_n109;
        public GRichTextField m_title;
        public GTextField m_n110;
        public GImage m_n116;
        public const string URL = "ui://0xrxw6g7ls7pid";

        public static UI_ItemTextMemery CreateInstance()
        {
            // The cast throws if CreateObject returns an object of another type, so the package
            // item must be set up to create this class.
            return (UI_ItemTextMemery)UIPackage.CreateObject("InGame", "ItemTextMemery");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n113 = (GImage)GetChildAt(0);
            m_n109 = (GImage)GetChildAt(1);
            m_title = (GRichTextField)GetChildAt(2);
            m_n110 = (GTextField)GetChildAt(3);
            m_n116 = (GImage)GetChildAt(4);
        }
    }
}
