/*
 * Gives typed access to the InGame WindowHelp component. Once the base has built four children
 * from the package XML, each is cached by position, starting with a nested UI_WindowFrame at index
 * 0.
 */
namespace XiaWorld.UI.InGame
{
    #region 导出代码
    public class UI_WindowHelp : FairyGUI.GComponent
    {
        public UI_WindowFrame m_frame;
        public FairyGUI.GImage m_n91;
        public FairyGUI.GList m_menu;
        public UI_RichTextHelp m_Text;

        public const string URL = "ui://0xrxw6g79fbec4";

        public static UI_WindowHelp CreateInstance()
        {
            return (UI_WindowHelp)FairyGUI.UIPackage.CreateObject("InGame", "WindowHelp");
        }

        public override void ConstructFromXML(FairyGUI.Utils.XML xml)
        {
            base.ConstructFromXML(xml);

            m_frame = (UI_WindowFrame)GetChildAt(0);
            m_n91 = (FairyGUI.GImage)GetChildAt(1);
            m_menu = (FairyGUI.GList)GetChildAt(2);
            // The last child, at index 3, draws above the others.
            m_Text = (UI_RichTextHelp)GetChildAt(3);
        }
    }
    #endregion
}
