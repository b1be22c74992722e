/*
 * Plain component from the InGame package holding six images, a text field and a list.
 * ConstructFromXML caches all eight children by position after the base class has built them.
 */
using UnityEngine;
using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_JuanzouPanel : GComponent
    {
        public GImage m_n143;
        public GImage m_n142;
        public GImage m_n145;
        public GImage m_n146;
        public GTextField m_n147;
        public GImage m_n148;
        public GList m_n149;
        public GImage m_n144;
        public const string URL = "ui://0xrxw6g7rvujjc";

        public static UI_JuanzouPanel CreateInstance()
        {
            return (UI_JuanzouPanel)UIPackage.CreateObject("InGame", "JuanzouPanel");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n143 = (GImage)GetChildAt(0);
            m_n142 = (GImage)GetChildAt(1);
            m_n145 = (GImage)GetChildAt(2);
            m_n146 = (GImage)GetChildAt(3);
            m_n147 = (GTextField)GetChildAt(4);
            m_n148 = (GImage)GetChildAt(5);
            // The list sits at index 6, between the text field and the last image. Moving it in
            // the package layout breaks this cast and the ones around it.
            m_n149 = (GList)GetChildAt(6);
            m_n144 = (GImage)GetChildAt(7);
        }
    }
}
