/*
 * Gives typed access to the parts of the InGame package's WindowFrame component. CreateInstance
 * asks the package to build the component, and building it runs ConstructFromXML. That method lets
 * the base class create the display list from the package XML, then caches four controllers and
 * nine children by position.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowFrame : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_hasClose;
        public FairyGUI.Controller m_hasHead;
        public FairyGUI.Controller m_NoUpDown;
        public FairyGUI.Controller m_HeadStay;
        public FairyGUI.GImage m_n0;
        public FairyGUI.GImage m_n8;
        public FairyGUI.GImage m_n9;
        public FairyGUI.GLoader m_icon;
        public FairyGUI.GLoader m_n1;
        public FairyGUI.GGraph m_contentArea;
        public FairyGUI.GGraph m_dragArea;
        public FairyGUI.GTextField m_title;
        public UI_WindowCloseButton m_n5;

        public const string URL = "ui://0xrxw6g7hdhl1j";

        public static UI_WindowFrame CreateInstance()
        {
            // The cast only succeeds when the package item is mapped to this class; otherwise
            // CreateObject returns a plain component and the cast throws.
            return (UI_WindowFrame)FairyGUI.UIPackage.CreateObject("InGame", "WindowFrame");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_hasClose = GetControllerAt(0);
            m_hasHead = GetControllerAt(1);
            m_NoUpDown = GetControllerAt(2);
            m_HeadStay = GetControllerAt(3);
            // Child indexes follow display order, so m_n0 at 0 draws beneath m_n5 at 8. Inserting
            // a child before index 8 in the layout shifts m_n5 to 9, and the cast at 8 then gets
            // the wrong object.
            m_n0 = (FairyGUI.GImage)GetChildAt(0);
            m_n8 = (FairyGUI.GImage)GetChildAt(1);
            m_n9 = (FairyGUI.GImage)GetChildAt(2);
            m_icon = (FairyGUI.GLoader)GetChildAt(3);
            m_n1 = (FairyGUI.GLoader)GetChildAt(4);
            m_contentArea = (FairyGUI.GGraph)GetChildAt(5);
            m_dragArea = (FairyGUI.GGraph)GetChildAt(6);
            m_title = (FairyGUI.GTextField)GetChildAt(7);
            m_n5 = (UI_WindowCloseButton)GetChildAt(8);
        }
    }
    #endregion
}
