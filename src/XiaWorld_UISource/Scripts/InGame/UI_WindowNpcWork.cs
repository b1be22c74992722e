/*
 * Gives typed access to the InGame WindowNpcWork component. It caches six children by position
 * once the base has built them from the package XML, and the nested frame at index 0 and the panel
 * at 5 arrive with their own fields bound.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowNpcWork : FairyGUI.GLabel
    {
        public UI_WindowFrame m_frame;
        public FairyGUI.GList m_n15;
        public FairyGUI.GList m_n23;
        public FairyGUI.GTextField m_n25;
        public FairyGUI.GImage m_n31;
        public UI_Panel_TimePlan m_n24;

        public const string URL = "ui://0xrxw6g7aigs2m";

        public static UI_WindowNpcWork CreateInstance()
        {
            return (UI_WindowNpcWork)FairyGUI.UIPackage.CreateObject("InGame", "WindowNpcWork");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // The frame at 0 draws beneath the lists and text at 1 to 5. Moving any child in the
            // layout changes these indexes, and a mismatched cast throws.
            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n15 = (FairyGUI.GList)GetChildAt(1);
            m_n23 = (FairyGUI.GList)GetChildAt(2);
            m_n25 = (FairyGUI.GTextField)GetChildAt(3);
            m_n31 = (FairyGUI.GImage)GetChildAt(4);
            m_n24 = (UI_Panel_TimePlan)GetChildAt(5);
        }
    }
    #endregion
}
