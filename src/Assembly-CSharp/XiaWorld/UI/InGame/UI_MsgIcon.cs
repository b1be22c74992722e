/*
 * Component from the InGame package with one controller and two images. ConstructFromXML binds
 * them to fields once the base class has built the content.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MsgIcon : GComponent
    {
        public Controller m_Kind;
        public GImage m_icon;
        public GImage m_icon2;
        public const string URL = "ui://0xrxw6g7g6n17v";

        public static UI_MsgIcon CreateInstance()
        {
            return (UI_MsgIcon)UIPackage.CreateObject("InGame", "MsgIcon");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Kind = GetControllerAt(0);
            m_icon = (GImage)GetChildAt(0);
            m_icon2 = (GImage)GetChildAt(1);
        }
    }
}
