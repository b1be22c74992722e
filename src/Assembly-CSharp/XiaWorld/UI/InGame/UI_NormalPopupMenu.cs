/*
 * Component from the InGame package whose single child is a list. ConstructFromXML caches that
 * list after the base class builds it, and CreateInstance makes a new instance.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_NormalPopupMenu : GComponent
    {
        public GList m_list;
        public const string URL = "ui://0xrxw6g77xkaaw";

        public static UI_NormalPopupMenu CreateInstance()
        {
            return (UI_NormalPopupMenu)UIPackage.CreateObject("InGame", "NormalPopupMenu");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_list = (GList)GetChildAt(0);
        }
    }
}
