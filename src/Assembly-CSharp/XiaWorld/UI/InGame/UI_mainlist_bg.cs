/*
 * Component from the InGame package with a single image child. ConstructFromXML caches that image
 * after the base class has built it, and CreateInstance makes a new one.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_mainlist_bg : GComponent
    {
        public GImage m_n7;
        public const string URL = "ui://0xrxw6g7qah595";

        public static UI_mainlist_bg CreateInstance()
        {
            return (UI_mainlist_bg)UIPackage.CreateObject("InGame", "mainlist_bg");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n7 = (GImage)GetChildAt(0);
        }
    }
}
