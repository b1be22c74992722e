// Stand-in for Unity's UnityEngine.EventSystems.IScrollHandler (the engine is not rebuilt): the event system
// (in Host.Frame) hands this event (the mouse wheel turned) to every active behaviour that implements it.
namespace UnityEngine.EventSystems
{
	public interface IScrollHandler
	{
		void OnScroll(PointerEventData eventData);
	}
}
