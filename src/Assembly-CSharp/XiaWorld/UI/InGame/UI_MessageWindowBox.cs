/*
 * Component from the InGame package made of an image, a list and a UI_Button_iconOnly.
 * ConstructFromXML caches them by position, which holds only while the package keeps that child
 * order.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MessageWindowBox : GComponent
    {
        public GImage m_n7;
        public GList m_n2;
        public UI_Button_iconOnly m_n5;
        public const string URL = "ui://0xrxw6g7qp12m0";

        public static UI_MessageWindowBox CreateInstance()
        {
            return (UI_MessageWindowBox)UIPackage.CreateObject("InGame", "MessageWindowBox");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n7 = (GImage)GetChildAt(0);
            m_n2 = (GList)GetChildAt(1);
            m_n5 = (UI_Button_iconOnly)GetChildAt(2);
        }
    }
}
