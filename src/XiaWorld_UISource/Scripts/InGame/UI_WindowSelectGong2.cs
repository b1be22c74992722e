/*
 * Gives typed access to the InGame WindowSelectGong2 component, a GComponent with five children
 * cached by position after the base builds them from the package XML. The close button at index 3
 * is a nested typed component whose fields are already bound.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowSelectGong2 : FairyGUI.GComponent
    {
        public FairyGUI.GImage m_n56;
        public FairyGUI.GList m_list;
        public FairyGUI.GImage m_n58;
        public UI_WindowCloseButton m_n59;
        public FairyGUI.GTextField m_title;

        public const string URL = "ui://0xrxw6g7fevgb5";

        public static UI_WindowSelectGong2 CreateInstance()
        {
            return (UI_WindowSelectGong2)FairyGUI.UIPackage.CreateObject("InGame", "WindowSelectGong2");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            // Children run 0 to 4 in display order. The title text at 4 draws above the list at 1
            // and the images at 0 and 2.
            m_n56 = (FairyGUI.GImage)GetChildAt(0);
            m_list = (FairyGUI.GList)GetChildAt(1);
            m_n58 = (FairyGUI.GImage)GetChildAt(2);
            m_n59 = (UI_WindowCloseButton)GetChildAt(3);
            m_title = (FairyGUI.GTextField)GetChildAt(4);
        }
    }
    #endregion
}
