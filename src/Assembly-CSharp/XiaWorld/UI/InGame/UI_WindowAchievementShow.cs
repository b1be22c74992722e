/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;

namespace XiaWorld.UI.InGame
{
    public class UI_WindowAchievementShow : GButton
    {
        /// <summary>
        /// The first child is a loader and the second is a text field; a different order in the
        /// layout makes these casts throw.
        /// </summary>
        public GLoader m_n70;
        public GTextField m_title;
        public Transition m_t0;

        public const string URL = "ui://0xrxw6g7g125hw";

        public static UI_WindowAchievementShow CreateInstance()
        {
            return (UI_WindowAchievementShow)UIPackage.CreateObject("InGame", "WindowAchievementShow");
        }

        public override void ConstructFromXML(XML xml)
        {
            base.ConstructFromXML(xml);

            m_n70 = (GLoader)GetChildAt(0);
            m_title = (GTextField)GetChildAt(1);
            // Transitions have their own index sequence, separate from child indices, so m_t0 is
            // the component's first transition whatever the child count is.
            m_t0 = GetTransitionAt(0);
        }
    }
}
