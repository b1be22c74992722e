/*
 * Typed wrapper for a label from the InGame package. CreateInstance builds it by package and item
 * name, and ConstructFromXML binds the first controller and children 0 to 2 to fields after the
 * base label has built them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_ItemTextOnlyWork : GLabel
    {
        public Controller m_HighLight;
        public GGraph m_n108;
        public GTextField m_title;
        public GImage m_n109;
        public const string URL = "ui://0xrxw6g7u2183u";

        public static UI_ItemTextOnlyWork CreateInstance()
        {
            return (UI_ItemTextOnlyWork)UIPackage.CreateObject("InGame", "ItemTextOnlyWork");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_HighLight = GetControllerAt(0);
            // Child 0 is cast to GGraph, so a different object type at that position in the
            // package layout makes this throw.
            m_n108 = (GGraph)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            m_n109 = (GImage)GetChildAt(2);
        }
    }
}
