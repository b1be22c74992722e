/*
 * Typed wrapper for the InGame button WndBnt_NpcGenerate_H, built by CreateInstance.
 * ConstructFromXML stores controller 0, one image and the title, relying on the component's child
 * order.
 */
using FairyGUI;
using FairyGUI.Utils;


namespace XiaWorld.UI.InGame
{
	public class UI_WndBnt_NpcGenerate_H : GButton
	{
		public Controller m_button;
		public GImage m_n6;
		public GTextField m_title;

		public const string URL = "ui://0xrxw6g7iue6bj";

		public static UI_WndBnt_NpcGenerate_H CreateInstance()
		{
			return (UI_WndBnt_NpcGenerate_H)UIPackage.CreateObject("InGame", "WndBnt_NpcGenerate_H");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			m_button = GetControllerAt(0);
			m_n6 = (GImage)GetChildAt(0);
			m_title = (GTextField)GetChildAt(1);
		}
	}
}
