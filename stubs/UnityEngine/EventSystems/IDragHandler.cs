// Stand-in for Unity's UnityEngine.EventSystems.IDragHandler (the engine is not rebuilt): the event system
// (in Host.Frame) hands this event (each frame a dragging pointer moves) to every active behaviour that implements it.
namespace UnityEngine.EventSystems
{
	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}
}
