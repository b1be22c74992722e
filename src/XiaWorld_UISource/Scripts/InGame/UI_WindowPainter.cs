/*
 * Gives typed access to the InGame WindowPainter component: one controller and ten children,
 * cached by position after the base builds them from the package XML. The three UI_Button children
 * are nested typed components whose own fields are already bound.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowPainter : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_Mode;
        public UI_WindowFrame m_frame;
        public FairyGUI.GImage m_n61;
        public FairyGUI.GList m_n25;
        public FairyGUI.GTextField m_n47;
        public UI_Button m_n51;
        public UI_Button m_n56;
        public FairyGUI.GGraph m_n54;
        public FairyGUI.GGraph m_Center;
        public UI_Button m_n62;
        public FairyGUI.GTextField m_n63;

        public const string URL = "ui://0xrxw6g7icii51";

        public static UI_WindowPainter CreateInstance()
        {
            return (UI_WindowPainter)FairyGUI.UIPackage.CreateObject("InGame", "WindowPainter");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Controllers are counted apart from children, so m_Mode is controller 0 while the
            // frame is child 0.
            m_Mode = GetControllerAt(0);
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n61 = (FairyGUI.GImage)GetChildAt(1);
            m_n25 = (FairyGUI.GList)GetChildAt(2);
            m_n47 = (FairyGUI.GTextField)GetChildAt(3);
            m_n51 = (UI_Button)GetChildAt(4);
            m_n56 = (UI_Button)GetChildAt(5);
            // The two GGraph children at 6 and 7 sit between the buttons. An index mismatch here
            // would hand back a button, and the cast would throw.
            m_n54 = (FairyGUI.GGraph)GetChildAt(6);
            m_Center = (FairyGUI.GGraph)GetChildAt(7);
            m_n62 = (UI_Button)GetChildAt(8);
            // The last child, at index 9, draws above all the others.
            m_n63 = (FairyGUI.GTextField)GetChildAt(9);
        }
    }
    #endregion
}
