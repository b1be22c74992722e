/*
 * Gives typed access to the InGame WindowGameBegin component. It derives from GButton, so it keeps
 * the button's click behaviour, and it caches two children and two transitions.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowGameBegin : FairyGUI.GButton
    {
        public FairyGUI.GGraph m_n73;
        public FairyGUI.GTextField m_title;
        public FairyGUI.Transition m_leave;
        public FairyGUI.Transition m_enter;

        public const string URL = "ui://0xrxw6g79fbec3";

        public static UI_WindowGameBegin CreateInstance()
        {
            return (UI_WindowGameBegin)FairyGUI.UIPackage.CreateObject("InGame", "WindowGameBegin");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_n73 = (FairyGUI.GGraph)GetChildAt(0);
            m_title = (FairyGUI.GTextField)GetChildAt(1);
            // Transitions are numbered separately from children and in package order, not by name:
            // leave is 0 and enter is 1.
            m_leave = GetTransitionAt(0);
            m_enter = GetTransitionAt(1);
        }
    }
    #endregion
}
