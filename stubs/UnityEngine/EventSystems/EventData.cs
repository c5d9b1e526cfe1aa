// Stand-in for Unity's event data classes (written fresh from Unity's documented behaviour): what
// the event system hands to a handler (the pointer's position and button...).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		// Screen position of the pointer, its move since the last event, where it was pressed, and
		// the scroll wheel's move.
		public Vector2 position { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }
	}
}
