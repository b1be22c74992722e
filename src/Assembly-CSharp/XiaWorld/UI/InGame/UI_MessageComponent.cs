/*
 * Component from the InGame package that holds a generic component, one UI_MessageItem and a list.
 * ConstructFromXML caches the three by position after the base class builds them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MessageComponent : GComponent
    {
        public GComponent m_n2;
        public UI_MessageItem m_n1;
        public GList m_n3;
        public const string URL = "ui://0xrxw6g7qp12lz";

        public static UI_MessageComponent CreateInstance()
        {
            return (UI_MessageComponent)UIPackage.CreateObject("InGame", "MessageComponent");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n2 = (GComponent)GetChildAt(0);
            m_n1 = (UI_MessageItem)GetChildAt(1);
            m_n3 = (GList)GetChildAt(2);
        }
    }
}
