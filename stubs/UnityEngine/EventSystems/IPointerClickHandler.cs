// Stand-in for Unity's UnityEngine.EventSystems.IPointerClickHandler (the engine is not rebuilt): the event system
// (in Host.Frame) hands a mouse click that the host fed to every active behaviour that implements it.
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
