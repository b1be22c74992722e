/*
 * Component from the InGame package with one controller and one loader. ConstructFromXML stores
 * both after the base class builds them from XML.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MoonAndSun : GComponent
    {
        public Controller m_Mode;
        public GLoader m_n50;
        public const string URL = "ui://0xrxw6g7vaavg0";

        public static UI_MoonAndSun CreateInstance()
        {
            return (UI_MoonAndSun)UIPackage.CreateObject("InGame", "MoonAndSun");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n50 = (GLoader)GetChildAt(0);
        }
    }
}
