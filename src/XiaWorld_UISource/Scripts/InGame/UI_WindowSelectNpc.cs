/*
 * Gives typed access to the InGame WindowSelectNpc component. It caches six children by position
 * once the base has built them from the package XML, and the frame at index 0 and the button at 1
 * come back with their own fields bound.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowSelectNpc : FairyGUI.GLabel
    {
        public UI_WindowFrame m_frame;
        public UI_Button m_n27;
        public FairyGUI.GImage m_n30;
        public FairyGUI.GList m_n25;
        public FairyGUI.GTextField m_n34;
        public FairyGUI.GTextField m_n35;

        public const string URL = "ui://0xrxw6g7do0z3b";

        public static UI_WindowSelectNpc CreateInstance()
        {
            return (UI_WindowSelectNpc)FairyGUI.UIPackage.CreateObject("InGame", "WindowSelectNpc");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n27 = (UI_Button)GetChildAt(1);
            m_n30 = (FairyGUI.GImage)GetChildAt(2);
            m_n25 = (FairyGUI.GList)GetChildAt(3);
            // The two text fields at 4 and 5 share a type. Swapping them in the layout would pass
            // both casts but exchange the fields.
            m_n34 = (FairyGUI.GTextField)GetChildAt(4);
            m_n35 = (FairyGUI.GTextField)GetChildAt(5);
        }
    }
    #endregion
}
