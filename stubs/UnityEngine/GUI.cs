// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUILayoutOption. Nothing is drawn; buttons are never pressed.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return value;
		}
	}
}
