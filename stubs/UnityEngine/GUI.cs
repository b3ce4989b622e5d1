// Stand-in for the Unity engine's immediate GUI, as text: each frame's Label, Button, TextArea and
// DrawTexture calls make the screen's lines (Host.Lines); a button returns true when the host
// clicked its text (or its style or texture name, for a button with no text).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Event
	{
		public static Event current = new Event();
		public char character;
		public KeyCode keyCode;
	}

	public static class GUI
	{
		static List<string> gLines = new List<string>();

		public static GUISkin skin;
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		internal static void BeginFrame() { gLines = new List<string>(); }
		internal static void EndFrame() { Host.Lines = gLines; }

		static string Styled(string nText, GUIStyle nStyle)
		{
			return nStyle == null || nStyle.name == "" ? nText : "(" + nStyle.name + ") " + nText;
		}

		public static void Label(Rect nRect, string nText) { Label(nRect, nText, (GUIStyle)null); }
		public static void Label(Rect nRect, string nText, GUIStyle nStyle) { gLines.Add(Styled(nText, nStyle)); }

		public static bool Button(Rect nRect, string nText) { return Button(nRect, nText, (GUIStyle)null); }
		public static bool Button(Rect nRect, Texture nImage) { return Button(nRect, nImage == null ? "" : nImage.name, (GUIStyle)null); }

		public static bool Button(Rect nRect, string nText, GUIStyle nStyle)
		{
			string tName = nText == "" && nStyle != null ? nStyle.name : nText;
			gLines.Add("[" + tName + "]");
			if (Host.gClick == null || Host.gClick != tName) return false;
			Host.gClick = null;
			return true;
		}

		public static void DrawTexture(Rect nRect, Texture nImage) { DrawTexture(nRect, nImage, ScaleMode.StretchToFill, true, 0f); }

		// A texture's line names it, with the angle that GUI.matrix turns it by.
		public static void DrawTexture(Rect nRect, Texture nImage, ScaleMode nMode, bool nAlpha, float nAspect)
		{
			float tAngle = Mathf.Round(Mathf.Atan2(matrix.m10, matrix.m00) * Mathf.Rad2Deg);
			if (nImage != null && !string.IsNullOrEmpty(nImage.name)) gLines.Add("<" + nImage.name + (tAngle == 0 ? "" : " turned " + tAngle) + ">");
		}

		// Typed characters arrive one a frame through Event.current.character; Backspace as a key,
		// as Unity hands it to a text field, whatever the scripts do to the character.
		public static string TextArea(Rect nRect, string nText)
		{
			char tChar = Event.current.character;
			if (Event.current.keyCode == KeyCode.Backspace) nText = nText.Substring(0, System.Math.Max(0, nText.Length - 1));
			else if (tChar != '\0') nText += tChar;
			gLines.Add("{" + nText + "}");
			return nText;
		}

		// The host's value (Host.Slide) for the next slider; else it stays where it is.
		public static float HorizontalSlider(Rect nRect, float nValue, float nLeft, float nRight)
		{
			float tValue = Host.gSlide ?? nValue;
			Host.gSlide = null;
			return tValue < nLeft ? nLeft : tValue > nRight ? nRight : tValue;
		}

		public static void SetNextControlName(string nName) { }
		public static void FocusControl(string nName) { }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float nAngle, Vector2 nPivot)
		{
			Vector3 tPivot = new Vector3(nPivot.x, nPivot.y, 0f);
			GUI.matrix = Matrix4x4.TRS(tPivot, Quaternion.Euler(0f, 0f, nAngle), Vector3.one)
				* Matrix4x4.TRS(-tPivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}
}
