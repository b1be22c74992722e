/*
 * Typed view of a progress bar from the InGame package. The base GProgressBar handles value and
 * max. This class only caches two controllers and six children in ConstructFromXML, so callers can
 * switch states or set text directly.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_JinengProgressBar : GProgressBar
    {
        public Controller m_Love;
        public Controller m_Ban;
        public GImage m_barbg;
        public GImage m_bar;
        public GTextField m_level;
        public GTextField m_text;
        public GImage m_n6;
        public GImage m_n9;
        public const string URL = "ui://0xrxw6g7lfk7ac";

        public static UI_JinengProgressBar CreateInstance()
        {
            return (UI_JinengProgressBar)UIPackage.CreateObject("InGame", "JinengProgressBar");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_Love = GetControllerAt(0);
            // Controllers are indexed in their own list, separate from children, so controller 1
            // and child 1 are unrelated.
            m_Ban = GetControllerAt(1);
            m_barbg = (GImage)GetChildAt(0);
            m_bar = (GImage)GetChildAt(1);
            m_level = (GTextField)GetChildAt(2);
            m_text = (GTextField)GetChildAt(3);
            m_n6 = (GImage)GetChildAt(4);
            m_n9 = (GImage)GetChildAt(5);
        }
    }
}
