// Stand-in for Unity's UnityEngine.EventSystems.IEndDragHandler (the engine is not rebuilt): the event system
// (in Host.Frame) hands this event (the dragging button released) to every active behaviour that implements it.
namespace UnityEngine.EventSystems
{
	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}
