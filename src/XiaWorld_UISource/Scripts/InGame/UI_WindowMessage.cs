/*
 * Gives typed access to the InGame WindowMessage component: two controllers, twenty children and
 * one transition, each cached after the base builds them from the package XML. Buttons, the input
 * field, the slider and the frame are nested typed components, so they come back with their own
 * fields already bound. Several groups appear in the same index sequence as the items they sit
 * beside.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowMessage : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_Btn;
        public FairyGUI.Controller m_Mode;
        public UI_WindowFrame m_frame;
        public FairyGUI.GTextField m_text;
        public UI_WndBnt m_n27;
        public FairyGUI.GGroup m_one;
        public UI_WndBnt m_n30;
        public UI_WndBnt m_n31;
        public FairyGUI.GGroup m_two;
        public UI_InputTextField m_input;
        public FairyGUI.GGroup m_n35;
        public UI_WndBnt2 m_SuffixBnt;
        public UI_SliderH m_n45;
        public FairyGUI.GTextField m_slidertxt;
        public FairyGUI.GImage m_n51;
        public FairyGUI.GImage m_n52;
        public FairyGUI.GTextField m_n53;
        public FairyGUI.GGroup m_n54;
        public FairyGUI.GImage m_n56;
        public FairyGUI.GTextField m_n55;
        public FairyGUI.GImage m_n57;
        public FairyGUI.GGroup m_tip;
        public FairyGUI.Transition m_t0;

        public const string URL = "ui://0xrxw6g7ic0m35";

        public static UI_WindowMessage CreateInstance()
        {
            // The cast only works when the WindowMessage item is mapped to this class; otherwise
            // it throws.
            return (UI_WindowMessage)FairyGUI.UIPackage.CreateObject("InGame", "WindowMessage");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            // Must come before the lookups, because children and controllers exist only once the
            // base has processed the XML.
            base.ConstructFromXML(xml);

            // The two controllers are taken in package order: m_Btn is 0 and m_Mode is 1. Swapping
            // them in the layout would swap what each field switches.
            m_Btn = GetControllerAt(0);
            m_Mode = GetControllerAt(1);
            // Children run 0 to 19 in display order. The frame at 0 draws beneath the text and
            // buttons that follow it.
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_text = (FairyGUI.GTextField)GetChildAt(1);
            m_n27 = (UI_WndBnt)GetChildAt(2);
            // Group objects take their own child slots. A group inserted or removed here would
            // shift every later index by one.
            m_one = (FairyGUI.GGroup)GetChildAt(3);
            m_n30 = (UI_WndBnt)GetChildAt(4);
            m_n31 = (UI_WndBnt)GetChildAt(5);
            m_two = (FairyGUI.GGroup)GetChildAt(6);
            m_input = (UI_InputTextField)GetChildAt(7);
            m_n35 = (FairyGUI.GGroup)GetChildAt(8);
            m_SuffixBnt = (UI_WndBnt2)GetChildAt(9);
            m_n45 = (UI_SliderH)GetChildAt(10);
            m_slidertxt = (FairyGUI.GTextField)GetChildAt(11);
            m_n51 = (FairyGUI.GImage)GetChildAt(12);
            m_n52 = (FairyGUI.GImage)GetChildAt(13);
            m_n53 = (FairyGUI.GTextField)GetChildAt(14);
            m_n54 = (FairyGUI.GGroup)GetChildAt(15);
            m_n56 = (FairyGUI.GImage)GetChildAt(16);
            m_n55 = (FairyGUI.GTextField)GetChildAt(17);
            m_n57 = (FairyGUI.GImage)GetChildAt(18);
            m_tip = (FairyGUI.GGroup)GetChildAt(19);
            // Transition numbering is separate, so this is index 0 even though twenty children
            // precede it.
            m_t0 = GetTransitionAt(0);
        }
    }
    #endregion
}
