/*
 * Component from the InGame package holding an image, two UI_BntNickItem buttons and one
 * controller. ConstructFromXML caches them by index after the base class builds them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NickItem : GComponent
    {
        public Controller m_Dir;
        public GImage m_n83;
        public UI_BntNickItem m_right;
        public UI_BntNickItem m_left;
        public const string URL = "ui://0xrxw6g77xrwag";

        public static UI_NickItem CreateInstance()
        {
            return (UI_NickItem)UIPackage.CreateObject("InGame", "NickItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Dir = GetControllerAt(0);
            m_n83 = (GImage)GetChildAt(0);
            // m_right is read from index 1 and m_left from index 2, so swapping those children in
            // the layout swaps these fields.
            m_right = (UI_BntNickItem)GetChildAt(1);
            m_left = (UI_BntNickItem)GetChildAt(2);
        }
    }
}
