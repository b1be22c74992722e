/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// NPC head button with five controllers at indices 0 to 4 and six children at indices 0 to 5,
    /// all bound by position.
    /// </summary>
    public class UI_Bnt_NpcHead : GButton
    {
        public Controller m_MsgInfo;
        public Controller m_Nei;
        public Controller m_Sex;
        public Controller m_Tip;
        public Controller m_Vistor;
        public GProgressBar m_Mood;
        public GImage m_TipP;
        public GImage m_ling;
        public GTextField m_n11;
        public GProgressBar m_n9;
        public GImage m_plus;

        public const string URL = "ui://0xrxw6g7ubwd34";

        public static UI_Bnt_NpcHead CreateInstance()
        {
            return (UI_Bnt_NpcHead)UIPackage.CreateObject("InGame", "Bnt_NpcHead");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // This order mirrors the editor's controller list; swapping two controllers there
            // raises no error, because no cast is involved, but it binds each field to the wrong
            // controller.
            m_MsgInfo = GetControllerAt(0);
            m_Nei = GetControllerAt(1);
            m_Sex = GetControllerAt(2);
            m_Tip = GetControllerAt(3);
            m_Vistor = GetControllerAt(4);
            // Child casts throw if a child's type changes; for example, child 3 must be a
            // GTextField for m_n11.
            m_Mood = (GProgressBar)GetChildAt(0);
            m_TipP = (GImage)GetChildAt(1);
            m_ling = (GImage)GetChildAt(2);
            m_n11 = (GTextField)GetChildAt(3);
            m_n9 = (GProgressBar)GetChildAt(4);
            m_plus = (GImage)GetChildAt(5);
        }
    }
}
