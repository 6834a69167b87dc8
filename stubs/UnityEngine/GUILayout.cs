// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI. Nothing is drawn; only the
// iTween sample's OnGUI calls it (and nothing sends OnGUI).
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
	}
}
