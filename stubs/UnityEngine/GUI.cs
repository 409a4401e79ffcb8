// Stand-in for Unity's engine API (UnityEngine), written for this game: immediate-mode GUI that records
// what is drawn each frame and lets a fed-in click press a button; GUIText, GUITexture, textures, fonts, audio.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Texture : Object
	{
		/// <summary>
		/// Every texture reports 64 by 64 here, unlike Unity, which gives the image's real size.
		/// </summary>
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
	}
	public class Texture2D : Texture { }
	public class Font : Object { }

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	public class GUIStyle
	{
		public Font font;
		public TextAnchor alignment;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 vecScale, Vector2 vecPivot) { GUI.objMatrixScale = vecScale; GUI.objPivot = vecPivot; }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int iId);
		internal static Vector2 objMatrixScale = new Vector2(1, 1);
		internal static Vector2 objPivot;
		private static Vector2 objOffset;

		// Rect on the screen, after window offset and scaling
		private static Rect ToScreen(Rect r)
		{
			float x = r.x + objOffset.x, y = r.y + objOffset.y;
			return new Rect(objPivot.x + (x - objPivot.x) * objMatrixScale.x, objPivot.y + (y - objPivot.y) * objMatrixScale.y, r.width * objMatrixScale.x, r.height * objMatrixScale.y);
		}

		public static void Label(Rect r, string strText, GUIStyle style) { EngineHost.Drawn.Add(new DrawItem("Label", ToScreen(r), strText, null, 1)); }

		public static bool Button(Rect r, string strText, GUIStyle style)
		{
			Rect rScreen = ToScreen(r);
			EngineHost.Drawn.Add(new DrawItem("Button", rScreen, strText, style != null && style.normal.background != null ? style.normal.background.name : null, 1));
			// A button fires only from a click fed in through Input, and the click is used up, so
			// only the first drawn button containing it fires in that frame.
			if (Input.vecClick.HasValue && rScreen.Contains(Input.vecClick.Value))
			{
				Input.vecClick = null;
				return true;
			}
			return false;
		}

		public static void DrawTexture(Rect r, Texture tex, ScaleMode mode) { DrawTexture(r, tex, mode, true); }
		public static void DrawTexture(Rect r, Texture tex, ScaleMode mode, bool bAlphaBlend)
		{
			EngineHost.Drawn.Add(new DrawItem("Texture", ToScreen(r), null, tex != null ? tex.name : "(none)", 1));
		}

		public static Rect Window(int iId, Rect r, WindowFunction func, string strText, GUIStyle style)
		{
			EngineHost.Drawn.Add(new DrawItem("Window", ToScreen(r), strText, null, 1));
			Vector2 objOld = objOffset;
			objOffset = new Vector2(objOld.x + r.x, objOld.y + r.y);
			try
			{
				func(iId);
			}
			finally
			{
				objOffset = objOld;
			}
			return r;
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public TextAnchor anchor;
		public TextAlignment alignment;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;	// a blank second
	}

	public class AudioSource : Behaviour
	{
		private float fStartedAt = -1;
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public void Play() { fStartedAt = Time.time; }
		public void Stop() { fStartedAt = -1; }
		public bool isPlaying { get { return fStartedAt >= 0 && clip != null && (loop || Time.time < fStartedAt + clip.length); } }
	}
}
