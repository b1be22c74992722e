// Stand-in for Unity's UnityEngine.EventSystems.IBeginDragHandler (the engine is not rebuilt): the event system
// (in Host.Frame) hands this event (a held button that moves begins a drag) to every active behaviour that implements it.
namespace UnityEngine.EventSystems
{
	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}
}
