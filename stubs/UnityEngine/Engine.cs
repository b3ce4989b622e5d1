// Stand-in for the Unity engine: the host's controls, time, input, application, screen, settings and
// resources. The host program drives the frames; nothing here renders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	// What the host program (Unity's part) uses to drive the game. Not a Unity type.
	public static class Host
	{
		public static event Action<string> LevelLoaded;
		public static List<string> Lines = new List<string>();
		public static HashSet<KeyCode> Keys = new HashSet<KeyCode>();
		public static Vector3 MousePosition;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static bool Quit;
		public static List<string> Urls = new List<string>();
		public static Action<string> Print = Console.WriteLine;
		public static string DataPath = Path.Combine(Environment.CurrentDirectory, "Data");
		public static string PrefsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".flylikeabird-prefs.json");
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static HashSet<int> MogaKeys = new HashSet<int>();
		public static Dictionary<int, float> MogaAxes = new Dictionary<int, float>();
		public static int AdvertsShown;
		public static List<Exception> Errors = new List<Exception>();
		internal static string gClick;
		internal static Queue<char> gTyped = new Queue<char>();
		internal static string gLevel;
		internal static float? gSlide;

		public static void Click(string nText) { gClick = nText; }

		public static void Type(string nText) { foreach (char c in nText) gTyped.Enqueue(c); }

		public static void Slide(float nValue) { gSlide = nValue; }

		public static void Frame(float nDelta = 0.05f)
		{
			Time.deltaTime = nDelta;
			Time.time += nDelta;
			Input.BeginFrame();
			char tTyped = gTyped.Count > 0 ? gTyped.Dequeue() : '\0';
			Event.current.keyCode = tTyped == '\b' ? KeyCode.Backspace : KeyCode.None;
			Event.current.character = tTyped == '\b' ? '\0' : tTyped;
			Scene.Frame();
			gClick = null;
			if (gLevel != null)
			{
				string tLevel = gLevel;
				gLevel = null;
				Scene.LoadLevel(tLevel);
				Application.loadedLevelName = tLevel;
				LevelLoaded?.Invoke(tLevel);
			}
		}

		public static void Frames(int nCount, float nDelta = 0.05f)
		{
			for (int i = 0; i < nCount; i++) Frame(nDelta);
		}

		public static void Reset()
		{
			Scene.Clear();
			Lines.Clear();
			Keys.Clear();
			Urls.Clear();
			MogaKeys.Clear();
			MogaAxes.Clear();
			gTyped.Clear();
			Errors.Clear();
			AdvertsShown = 0;
			gClick = gLevel = null;
			gSlide = null;
			Quit = false;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
	}

	public enum RuntimePlatform { Android, LinuxPlayer, LinuxWebPlayer }

	public static class Application
	{
		public static string loadedLevelName = "";
		public static RuntimePlatform platform { get { return Host.Platform; } }
		/// <summary>
		/// Always empty in this stub, whatever Host.Platform says; in a Unity web player this gives
		/// the URL of the player's page.
		/// </summary>
		public static string absoluteURL { get { return ""; } }
		/// <summary>
		/// Always empty in this stub; in a Unity web player this gives the src attribute of the
		/// player's HTML tag.
		/// </summary>
		public static string srcValue { get { return ""; } }
		public static string dataPath { get { return Host.DataPath; } }

		public static void LoadLevel(string nName) { Host.gLevel = nName; }

		public static void OpenURL(string nUrl)
		{
			Host.Urls.Add(nUrl);
			Host.Print("OpenURL " + nUrl);
		}

		public static void Quit() { Host.Quit = true; }
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 600;
		public static int sleepTimeout = -2;

		/// <summary>
		/// nFull is ignored here, and only width and height change; Unity also switches the window
		/// into or out of full screen.
		/// </summary>
		public static void SetResolution(int nWidth, int nHeight, bool nFull)
		{
			width = nWidth;
			height = nHeight;
		}
	}

	public static class QualitySettings
	{
		static int gLevel = 3;
		public static int GetQualityLevel() { return gLevel; }
		/// <summary>
		/// nExpensive is ignored and only the stored number changes; Unity uses it to decide
		/// whether to apply changes that are costly, such as anti-aliasing.
		/// </summary>
		public static void SetQualityLevel(int nLevel, bool nExpensive) { gLevel = nLevel; }
	}

	public class Shader : Object
	{
		public static int globalMaximumLOD = int.MaxValue;
	}

	public static class Debug
	{
		public static void Log(object nMessage) { Host.Print("" + nMessage); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> gPrefs;

		static Dictionary<string, string> Prefs()
		{
			if (gPrefs == null)
				gPrefs = File.Exists(Host.PrefsPath)
					? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Host.PrefsPath))
					: new Dictionary<string, string>();
			return gPrefs;
		}

		public static bool HasKey(string nKey) { return Prefs().ContainsKey(nKey); }
		public static string GetString(string nKey) { return GetString(nKey, ""); }
		public static string GetString(string nKey, string nDefault) { return Prefs().TryGetValue(nKey, out string t) ? t : nDefault; }

		/// <summary>
		/// Each set rewrites the whole JSON file at once. Unity keeps changes in memory and writes
		/// them to disk on Save or when the application quits.
		/// </summary>
		public static void SetString(string nKey, string nValue)
		{
			Prefs()[nKey] = nValue;
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Host.PrefsPath)));
			File.WriteAllText(Host.PrefsPath, JsonSerializer.Serialize(Prefs()));
		}

	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl,
		Mouse0, Mouse1, Mouse2, JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3
	}

	public static class Input
	{
		static HashSet<KeyCode> gNow = new HashSet<KeyCode>();

		internal static void BeginFrame()
		{
			gNow = new HashSet<KeyCode>(Host.Keys);
		}

		public static bool GetKey(KeyCode nKey) { return gNow.Contains(nKey); }
		public static bool GetMouseButton(int nButton) { return GetKey(KeyCode.Mouse0 + nButton); }
		public static Vector3 mousePosition { get { return Host.MousePosition; } }
	}

	// Resources.Load reads src/Resources (copied beside the program): <path>.json is a prefab,
	// <path>.png a texture. A prefab is built once and stays out of the scene.
	public static class Resources
	{
		static Dictionary<string, Object> gLoaded = new Dictionary<string, Object>();

		public static Object Load(string nPath)
		{
			if (gLoaded.TryGetValue(nPath, out Object tGot)) return tGot;
			string tFile = Path.Combine(Host.ResourcesPath, nPath);
			if (File.Exists(tFile + ".json")) tGot = Prefab(nPath, tFile + ".json");
			else if (File.Exists(tFile + ".png")) tGot = Texture2D.FromPng(Path.GetFileName(nPath), File.ReadAllBytes(tFile + ".png"));
			return gLoaded[nPath] = tGot;
		}

		/// <summary>
		/// nType is ignored, so a prefab or a texture comes back whatever type is asked for; Unity
		/// returns only an asset of the requested type.
		/// </summary>
		public static Object Load(string nPath, Type nType) { return Load(nPath); }

		static GameObject Prefab(string nPath, string nFile)
		{
			using JsonDocument tDoc = JsonDocument.Parse(File.ReadAllText(nFile));
			bool tWas = Scene.gBuildingPrefab;
			Scene.gBuildingPrefab = true;
			try
			{
				List<(Component, JsonElement)> tFills = new List<(Component, JsonElement)>();
				GameObject tRoot = Build(tDoc.RootElement, Path.GetFileName(nPath), null, tFills);
				foreach ((Component tComp, JsonElement tFields) in tFills)
					foreach (JsonProperty tProp in tFields.EnumerateObject())
					{
						FieldInfo tField = Scene.Fields(tComp.GetType()).FirstOrDefault(f => f.Name == tProp.Name);
						if (tField == null) throw new InvalidDataException(nFile + ": " + tComp.GetType().Name + " has no field " + tProp.Name);
						tField.SetValue(tComp, Value(tField.FieldType, tProp.Value, tRoot));
					}
				return tRoot;
			}
			finally { Scene.gBuildingPrefab = tWas; }
		}

		static GameObject Build(JsonElement nJson, string nName, Transform nParent, List<(Component, JsonElement)> nFills)
		{
			GameObject tGo = new GameObject(nJson.TryGetProperty("name", out JsonElement tName) ? tName.GetString() : nName);
			tGo.transform.SetParentLocal(nParent);
			if (nJson.TryGetProperty("layer", out JsonElement tLayer)) tGo.layer = tLayer.GetInt32();
			if (nJson.TryGetProperty("active", out JsonElement tActive)) tGo.SetActive(tActive.GetBoolean());
			if (nJson.TryGetProperty("position", out JsonElement tPos)) tGo.transform.localPosition = (Vector3)Value(typeof(Vector3), tPos, null);
			if (nJson.TryGetProperty("rotation", out JsonElement tRot)) tGo.transform.localRotation = Quaternion.Euler((Vector3)Value(typeof(Vector3), tRot, null));
			if (nJson.TryGetProperty("scale", out JsonElement tScale)) tGo.transform.localScale = (Vector3)Value(typeof(Vector3), tScale, null);
			if (nJson.TryGetProperty("components", out JsonElement tComps))
				foreach (JsonElement tCompJson in tComps.EnumerateArray())
				{
					Component tComp = tGo.AddComponent(tCompJson.GetProperty("type").GetString());
					if (tCompJson.TryGetProperty("clips", out JsonElement tClips) && tComp is Animation tAnim)
						foreach (JsonElement tClip in tClips.EnumerateArray()) tAnim.AddClip(new AnimationClip { name = tClip.GetString() }, tClip.GetString());
					if (tCompJson.TryGetProperty("fields", out JsonElement tFields)) nFills.Add((tComp, tFields));
				}
			if (nJson.TryGetProperty("children", out JsonElement tChildren))
				foreach (JsonElement tChild in tChildren.EnumerateArray()) Build(tChild, "Child", tGo.transform, nFills);
			return tGo;
		}

		static object Value(Type nType, JsonElement nJson, GameObject nRoot)
		{
			if (nType.IsArray)
			{
				JsonElement[] tItems = nJson.EnumerateArray().ToArray();
				Array tArray = Array.CreateInstance(nType.GetElementType(), tItems.Length);
				for (int i = 0; i < tItems.Length; i++) tArray.SetValue(Value(nType.GetElementType(), tItems[i], nRoot), i);
				return tArray;
			}
			if (nType == typeof(Vector3) || nType == typeof(Vector2) || nType == typeof(Color))
			{
				float[] f = nJson.EnumerateArray().Select(e => e.GetSingle()).ToArray();
				if (nType == typeof(Vector2)) return new Vector2(f[0], f[1]);
				if (nType == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
				return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
			}
			if (nType == typeof(string)) return nJson.GetString();
			if (nType == typeof(bool)) return nJson.GetBoolean();
			if (nType.IsEnum) return Enum.ToObject(nType, nJson.GetInt32());
			if (nType.IsPrimitive) return Convert.ChangeType(nJson.GetDouble(), nType);
			string tText = nJson.GetString();
			if (nType == typeof(GameObject) || typeof(Component).IsAssignableFrom(nType))
			{
				GameObject tGo = tText.StartsWith("#")
					? (tText == "#" ? nRoot : nRoot.transform.Find(tText.Substring(1)).gameObject)
					: (GameObject)Load(tText);
				return nType == typeof(GameObject) ? tGo : tGo.GetComponent(nType);
			}
			if (typeof(Texture).IsAssignableFrom(nType)) return Load(tText) as Texture ?? new Texture2D(2, 2) { name = tText };
			Object tAsset = (Object)Activator.CreateInstance(nType);
			tAsset.name = tText;
			return tAsset;
		}
	}
}
