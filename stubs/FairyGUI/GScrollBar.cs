// Stand-in for FairyGUI (a UI library no registry serves): GScrollBar, the bar of a scrolling component.
namespace FairyGUI
{
	/// <summary>A scroll bar component (its generated UI_* classes bind its children).</summary>
	public class GScrollBar : GComponent
	{
	}
}
