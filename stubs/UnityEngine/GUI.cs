// Stand-in for the Unity engine: immediate-mode GUI that handles clicks and keys and records what it draws.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Used = 12 }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		public int button { get; set; }
		public Vector2 mousePosition { get; set; }
		public void Use() { type = EventType.Used; }
	}

	public class GUIContent
	{
		public string text, tooltip;
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
	}

	public class GUISkin : Object
	{
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle button { get; set; } = new GUIStyle();
		public GUIStyle box { get; set; } = new GUIStyle();
		public GUIStyle textField { get; set; } = new GUIStyle();
		public GUIStyle horizontalSlider { get; set; } = new GUIStyle();
		public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle();
	}

	public static class GUI
	{
		internal static Vector2 mousePosition = new Vector2(-1f, -1f);
		static readonly Stack<Vector2> groups = new Stack<Vector2>();

		public static GUISkin skin { get; set; }
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static string tooltip { get; set; } = string.Empty;

		/// <summary>Each OnGUI call starts from the default state.</summary>
		internal static void BeginPass()
		{
			skin = null; color = Color.white; enabled = true; tooltip = string.Empty;
			groups.Clear();
		}

		static Rect Screen(Rect r)
		{
			Vector2 o = groups.Count > 0 ? groups.Peek() : new Vector2(0f, 0f);
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		static Rect Draw(string kind, Rect position, string text)
		{
			Rect r = Screen(position);
			if (Event.current.type == EventType.Repaint)
				Engine.Drawn.Add(new DrawnControl { Kind = kind, Rect = r, Text = text ?? string.Empty, Skin = skin != null ? skin.name : null, Enabled = enabled, Color = color });
			return r;
		}

		public static void BeginGroup(Rect position) { groups.Push(new Vector2(Screen(position).x, Screen(position).y)); }
		public static void EndGroup() { groups.Pop(); }

		public static void Label(Rect position, string text) { Draw("Label", position, text); }
		public static void Box(Rect position, string text) { Draw("Box", position, text); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Draw("Texture", position, image != null ? image.name : null); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text, string.Empty)); }
		public static bool Button(Rect position, GUIContent content)
		{
			Rect r = Draw("Button", position, content.text);
			Event e = Event.current;
			if (!r.Contains(e.mousePosition)) return false;
			if (!string.IsNullOrEmpty(content.tooltip)) tooltip = content.tooltip;
			if (!enabled) return false;
			if (e.type == EventType.MouseDown) e.Use();
			else if (e.type == EventType.MouseUp) { e.Use(); return true; }
			return false;
		}

		/// <summary>A press on the slider takes the value under the mouse.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Rect r = Draw("Slider", position, value.ToString("0.00"));
			Event e = Event.current;
			if (enabled && (e.type == EventType.MouseDown || e.type == EventType.MouseUp) && r.Contains(e.mousePosition))
			{
				e.Use();
				return leftValue + Mathf.Clamp01((e.mousePosition.x - r.x) / r.width) * (rightValue - leftValue);
			}
			return value;
		}
	}
}
