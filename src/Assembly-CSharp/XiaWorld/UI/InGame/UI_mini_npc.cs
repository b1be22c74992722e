/*
 * Component from the InGame package with one controller and one graph child. ConstructFromXML
 * stores both after the base class has built them from XML.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_mini_npc : GComponent
    {
        public Controller m_Mode;
        public GGraph m_n111;
        public const string URL = "ui://0xrxw6g7nyy5k4";

        public static UI_mini_npc CreateInstance()
        {
            return (UI_mini_npc)UIPackage.CreateObject("InGame", "mini_npc");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n111 = (GGraph)GetChildAt(0);
        }
    }
}
