/*
 * Gives typed access to the InGame WindowGM component: one controller and five children, cached
 * once the base has built them from the package XML.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowGM : FairyGUI.GLabel
    {
        public FairyGUI.Controller m_Mode;
        public FairyGUI.GList m_n53;
        public UI_WindowFrame m_frame;
        public FairyGUI.GList m_n54;
        public FairyGUI.GImage m_n58;
        public FairyGUI.GTextInput m_n55;

        public const string URL = "ui://0xrxw6g77a6u3p";

        public static UI_WindowGM CreateInstance()
        {
            return (UI_WindowGM)FairyGUI.UIPackage.CreateObject("InGame", "WindowGM");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_Mode = GetControllerAt(0);
            m_n53 = (FairyGUI.GList)GetChildAt(0);
            // The nested frame is already fully built at this point, because the base call
            // constructs child components. Its own fields are bound and can be used here.
            m_frame = (UI_WindowFrame)GetChildAt(1);
            m_n54 = (FairyGUI.GList)GetChildAt(2);
            m_n58 = (FairyGUI.GImage)GetChildAt(3);
            m_n55 = (FairyGUI.GTextInput)GetChildAt(4);
        }
    }
    #endregion
}
