/*
 * Progress bar from the InGame package with two images, a title field and a transition.
 * GProgressBar keeps the value, while ConstructFromXML only caches these parts after the base
 * class has built them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_MindStateBall : GProgressBar
    {
        public GImage m_n99;
        public GImage m_bar_v;
        public GTextField m_title;
        public Transition m_t0;
        public const string URL = "ui://0xrxw6g7tvk1an";

        public static UI_MindStateBall CreateInstance()
        {
            return (UI_MindStateBall)UIPackage.CreateObject("InGame", "MindStateBall");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n99 = (GImage)GetChildAt(0);
            m_bar_v = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
            m_t0 = GetTransitionAt(0);
        }
    }
}
