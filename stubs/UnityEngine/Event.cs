// Stand-in for the Unity engine's GUI Event (UnityEngine): the event OnGUI is handling, in GUI coordinates (y down
// from the top of the screen); a new event carries the current mouse position and modifier keys.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7,
		Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12,
		mouseDown = 0, keyDown = 4,
	}

	public class Event
	{
		public Event()
		{
			type = EventType.Ignore;
			mousePosition = Input.GuiMousePosition;
			shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
			control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
		}

		public static Event current { get; internal set; }

		public EventType type { get; set; }
		public int button { get; set; }
		public char character { get; set; }
		public KeyCode keyCode { get; set; }
		public Vector2 mousePosition { get; set; }
		public Vector2 delta { get; set; }
		public int clickCount { get; set; }
		public bool shift { get; set; }
		public bool control { get; set; }
		public bool alt { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
	}
}
