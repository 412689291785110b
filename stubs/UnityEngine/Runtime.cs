// Stand-in for the Unity engine's input, time, screen and layer tables, which the host (the example)
// fills and advances each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Return, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftControl, RightControl, LeftShift, RightShift,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
	}

	public static class Input
	{
		static HashSet<KeyCode> _m_eHeld_s = new HashSet<KeyCode> ();
		static HashSet<KeyCode> _m_eHeld_Before_s = new HashSet<KeyCode> ();
		static readonly Dictionary<string, float> _m_fAxis_s = new Dictionary<string, float> ();

		public static bool GetKey (KeyCode ine_key) => _m_eHeld_s.Contains (ine_key);
		public static bool GetKeyDown (KeyCode ine_key) => _m_eHeld_s.Contains (ine_key) && !_m_eHeld_Before_s.Contains (ine_key);
		public static float GetAxis (string ins_axis) => _m_fAxis_s [ins_axis];

		// Host: the keys held in the frame that begins.
		public static void NextFrame (IEnumerable<KeyCode> ine_held_s)
		{
			_m_eHeld_Before_s = _m_eHeld_s;
			_m_eHeld_s = new HashSet<KeyCode> (ine_held_s);
		}

		// Host: an axis keeps this value until it is set again.
		public static void SetAxis (string ins_axis, float inf_value) => _m_fAxis_s [ins_axis] = inf_value;
	}

	public static class Time
	{
		public static float time { get; set; }	// advanced by the host
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
	}

	public struct Resolution
	{
		public int width, height;
	}

	// A stand-in desktop of 1920x1080; the window keeps the size that is set.
	public static class Screen
	{
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
		public static int width { get; private set; }
		public static int height { get; private set; }

		public static void SetResolution (int ini_width, int ini_height, bool inb_fullscreen)
		{
			width = ini_width;
			height = ini_height;
		}
	}

	public static class LayerMask
	{
		public static readonly Dictionary<string, int> layers = new Dictionary<string, int> ();	// filled by the host

		public static int NameToLayer (string ins_name) => layers.TryGetValue (ins_name, out int li_layer) ? li_layer : -1;
	}
}
