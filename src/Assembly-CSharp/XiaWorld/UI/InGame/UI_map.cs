/*
 * Component from the InGame package with one image child, which ConstructFromXML stores after the
 * base class has built the content.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_map : GComponent
    {
        public GImage m_n46;
        public const string URL = "ui://0xrxw6g7nd594j";

        public static UI_map CreateInstance()
        {
            return (UI_map)UIPackage.CreateObject("InGame", "map");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n46 = (GImage)GetChildAt(0);
        }
    }
}
