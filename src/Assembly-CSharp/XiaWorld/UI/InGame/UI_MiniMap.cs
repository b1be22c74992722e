/*
 * Component from the InGame package with an image, two loaders and a graph. ConstructFromXML
 * caches them by position after the base class builds them, and CreateInstance makes a new one
 * from the package.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MiniMap : GComponent
    {
        public GImage m_n106;
        public GLoader m_n102;
        public GLoader m_up;
        public GGraph m_camera;
        public const string URL = "ui://0xrxw6g7nyy5k3";

        public static UI_MiniMap CreateInstance()
        {
            return (UI_MiniMap)UIPackage.CreateObject("InGame", "MiniMap");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n106 = (GImage)GetChildAt(0);
            m_n102 = (GLoader)GetChildAt(1);
            m_up = (GLoader)GetChildAt(2);
            m_camera = (GGraph)GetChildAt(3);
        }
    }
}
