/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Progress bar subclass, nested in UI_NpcPracticePanel as m_n106, that adds an image and eight
    /// UI_NickItem children on top of the base bar.
    /// </summary>
    public class UI_PracticeNeckFlag : GProgressBar
    {
        public GImage m_bar_v;
        public UI_NickItem m_nick1;
        public UI_NickItem m_nick2;
        public UI_NickItem m_nick3;
        public UI_NickItem m_nick4;
        public UI_NickItem m_nick5;
        public UI_NickItem m_nick6;
        public UI_NickItem m_nick7;
        public UI_NickItem m_nick8;

        public const string URL = "ui://0xrxw6g7tuo13j";

        public static UI_PracticeNeckFlag CreateInstance()
        {
            return (UI_PracticeNeckFlag)UIPackage.CreateObject("InGame", "PracticeNeckFlag");
        }

        /// <summary>
        /// After the base progress bar setup, child 0 is the image and children 1 to 8 map straight
        /// to m_nick1 to m_nick8, so m_nickK is always child K. A ninth item would need both a new
        /// field and a new index here.
        /// </summary>
        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_bar_v = (GImage)GetChildAt(0);
            m_nick1 = (UI_NickItem)GetChildAt(1);
            m_nick2 = (UI_NickItem)GetChildAt(2);
            m_nick3 = (UI_NickItem)GetChildAt(3);
            m_nick4 = (UI_NickItem)GetChildAt(4);
            m_nick5 = (UI_NickItem)GetChildAt(5);
            m_nick6 = (UI_NickItem)GetChildAt(6);
            m_nick7 = (UI_NickItem)GetChildAt(7);
            m_nick8 = (UI_NickItem)GetChildAt(8);
        }
    }
}
