// Stand-in for the Unity engine's QualitySettings (UnityEngine): the default level names and a current level.
namespace UnityEngine
{
	public static class QualitySettings
	{
		static int level = 3;

		static QualitySettings()
		{
			Engine.OnReset += () => level = 3;
		}

		public static string[] names
		{
			get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; }
		}

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int index)
		{
			level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}
}
