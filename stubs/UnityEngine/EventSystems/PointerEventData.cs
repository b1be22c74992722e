// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData and AxisEventData (the engine is not rebuilt):
// what the UI hands to pointer and move handlers.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public InputButton button { get; set; }
		public Vector2 scrollDelta { get; set; }
	}

	public class AxisEventData
	{
	}
}
