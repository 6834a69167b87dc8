// Stand-in for the Unity engine (UnityEngine): Screen of a headless desktop player. A 1366x768
// window on a 1920x1080 desktop; SetResolution changes it.
namespace UnityEngine
{
	public static class Screen
	{
		static int s_Width = 1366, s_Height = 768;
		static bool s_FullScreen;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }
		public static int sleepTimeout { get; set; } = -2;

		public static Resolution currentResolution { get { return new Resolution { width = 1920, height = 1080 }; } }

		public static Resolution[] resolutions
		{
			get
			{
				return new[]
				{
					new Resolution { width = 1024, height = 768 },
					new Resolution { width = 1366, height = 768 },
					new Resolution { width = 1920, height = 1080 }
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			s_FullScreen = fullscreen;
		}

		internal static void Reset()
		{
			SetResolution(1366, 768, false);
			sleepTimeout = -2;
		}
	}
}
