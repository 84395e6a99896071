// Stand-in for the Unity engine's Screen (UnityEngine): the simulated screen size (960x640 until the driver or
// SetResolution changes it), the resolution list and cursor lock.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		static int rate = 60;

		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;
		public static bool lockCursor { get; set; }

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = rate }; } }

		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 480, height = 320, refreshRate = 60 },
					new Resolution { width = 960, height = 640, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 },
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			Screen.width = width;
			Screen.height = height;
			if (preferredRefreshRate > 0) rate = preferredRefreshRate;
		}

		internal static void Reset()
		{
			width = 960;
			height = 640;
			rate = 60;
			lockCursor = false;
		}
	}
}
