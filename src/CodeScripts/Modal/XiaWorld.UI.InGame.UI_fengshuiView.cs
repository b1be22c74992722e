/*
 * Binds a view of five UI_FiveForceFlag children, a center graph and five UI_ElementProgressBar
 * children, each fetched by index after the base class builds them from XML.
 */
namespace XiaWorld.UI.InGame
{
 public class UI_fengshuiView: FairyGUI.GComponent
	{
		public FairyGUI.GImage m_n89;
		public UI_FiveForceFlag m_n90;
		public UI_FiveForceFlag m_n91;
		public UI_FiveForceFlag m_n92;
		public UI_FiveForceFlag m_n93;
		public UI_FiveForceFlag m_n94;
		public FairyGUI.GGraph m_center;
		public UI_ElementProgressBar m_E2;
		public UI_ElementProgressBar m_E0;
		public UI_ElementProgressBar m_E4;
		public UI_ElementProgressBar m_E3;
		public UI_ElementProgressBar m_E1;
		public FairyGUI.GTextField m_n101;
		public const string URL = "ui://0xrxw6g79fbecf";

		public static UI_fengshuiView CreateInstance()
		{
			return (UI_fengshuiView)FairyGUI.UIPackage.CreateObject("InGame", "fengshuiView");
		}

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);

			m_n89 = (FairyGUI.GImage)this.GetChildAt(0);
			m_n90 = (UI_FiveForceFlag)this.GetChildAt(1);
			m_n91 = (UI_FiveForceFlag)this.GetChildAt(2);
			m_n92 = (UI_FiveForceFlag)this.GetChildAt(3);
			m_n93 = (UI_FiveForceFlag)this.GetChildAt(4);
			m_n94 = (UI_FiveForceFlag)this.GetChildAt(5);
			m_center = (FairyGUI.GGraph)this.GetChildAt(6);
			// The element bars are not in numeric order: children 7 to 11 hold E2, E0, E4, E3 and
			// E1. The field names, not the positions, give each bar's number.
			m_E2 = (UI_ElementProgressBar)this.GetChildAt(7);
			m_E0 = (UI_ElementProgressBar)this.GetChildAt(8);
			m_E4 = (UI_ElementProgressBar)this.GetChildAt(9);
			m_E3 = (UI_ElementProgressBar)this.GetChildAt(10);
			m_E1 = (UI_ElementProgressBar)this.GetChildAt(11);
			// The text field is the last child, at index 12.
			m_n101 = (FairyGUI.GTextField)this.GetChildAt(12);
		}
	}
}
