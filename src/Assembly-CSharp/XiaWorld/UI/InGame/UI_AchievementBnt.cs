/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// Button wrapper whose named fields point at children of the InGame package component; they
    /// are bound once the layout XML has been built.
    /// </summary>
    public class UI_AchievementBnt : GButton
    {
        public GImage m_jindu;
        public GImage m_n203;
        public GTextField m_title;

        public const string URL = "ui://0xrxw6g7ipulht";

        public static UI_AchievementBnt CreateInstance()
        {
            return (UI_AchievementBnt)UIPackage.CreateObject("InGame", "AchievementBnt");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Binding is by child index, so the editor's child order must match this code; for
            // example, child 0 must be a GImage or the cast throws.
            m_jindu = (GImage)GetChildAt(0);
            m_n203 = (GImage)GetChildAt(1);
            m_title = (GTextField)GetChildAt(2);
        }
    }
}
