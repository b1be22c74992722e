/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    /// <summary>
    /// NPC selection entry that binds two controllers and two children by position.
    /// </summary>
    public class UI_Bnt_SelectNpcItem : GButton
    {
        public Controller m_Nei;
        public Controller m_Sex;
        public GProgressBar m_n38;
        public GImage m_n45;

        public const string URL = "ui://0xrxw6g7fevgbf";

        public static UI_Bnt_SelectNpcItem CreateInstance()
        {
            return (UI_Bnt_SelectNpcItem)UIPackage.CreateObject("InGame", "Bnt_SelectNpcItem");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            // Controller and child lists are indexed separately; m_Nei is controller 0, while
            // m_n38 is child 0.
            m_Nei = GetControllerAt(0);
            m_Sex = GetControllerAt(1);
            // Child 0 must be a progress bar and child 1 an image, or the casts throw.
            m_n38 = (GProgressBar)GetChildAt(0);
            m_n45 = (GImage)GetChildAt(1);
        }
    }
}
