/*
 * Button from the InGame package with a controller, two images, an icon loader, a title field and
 * a nested UI_FiveForceFlag. ConstructFromXML caches them by position after the base class builds
 * them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NormlSelectItemNoBG : GButton
    {
        public Controller m_button;
        public GImage m_n196;
        public GLoader m_icon;
        public GImage m_n195;
        public GTextField m_title;
        public UI_FiveForceFlag m_element;
        public const string URL = "ui://0xrxw6g7yfwmbo";

        public static UI_NormlSelectItemNoBG CreateInstance()
        {
            return (UI_NormlSelectItemNoBG)UIPackage.CreateObject("InGame", "NormlSelectItemNoBG");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_button = GetControllerAt(0);
            m_n196 = (GImage)GetChildAt(0);
            m_icon = (GLoader)GetChildAt(1);
            m_n195 = (GImage)GetChildAt(2);
            m_title = (GTextField)GetChildAt(3);
            // The child at index 4 must have been created as UI_FiveForceFlag for this cast to
            // succeed.
            m_element = (UI_FiveForceFlag)GetChildAt(4);
        }
    }
}
