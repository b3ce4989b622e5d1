// Stand-in for the Unity engine: meshes, materials, textures, cameras, sounds and animations.
// Nothing is drawn or played: each keeps the state the scripts set and read.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A set of plain classes whose fields take the place of engine calls: a texture's pixels, a
	/// renderer's material and an animation's playing clip are state that can be read back.
	/// </summary>
	public class Mesh : Object
	{
		/// <summary>
		/// Public fields, so reading vertices gives this array itself and editing it edits the
		/// mesh, unlike Unity, whose vertices property returns a copy.
		/// </summary>
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 tMin = vertices[0], tMax = vertices[0];
			foreach (Vector3 v in vertices)
			{
				tMin = Vector3.Min(tMin, v);
				tMax = Vector3.Max(tMax, v);
			}
			bounds = new Bounds((tMin + tMax) * 0.5f, tMax - tMin);
		}

		// Nothing here lights a mesh, so nothing reads its normals.
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// Reading mesh gives the shared mesh itself, unlike Unity, which first gives the filter
		/// its own copy of a shared mesh.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] pShared = { new Material() };
		bool pOwn;

		public Material sharedMaterial { get { return pShared[0]; } set { pShared = new[] { value }; pOwn = false; } }

		// As in Unity, reading .material gives this renderer its own copy.
		public Material material
		{
			get { return materials[0]; }
			set { sharedMaterial = value; pOwn = true; }
		}

		public Material[] materials
		{
			get
			{
				if (!pOwn) pShared = pShared.Select(m => new Material(m)).ToArray();
				pOwn = true;
				return pShared;
			}
			set { pShared = value; pOwn = true; }
		}

		internal override void Copied() { pOwn = false; }
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		Dictionary<string, Color> pColors = new Dictionary<string, Color>();
		Dictionary<string, Texture> pTextures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> pOffsets = new Dictionary<string, Vector2>();

		public Material() { name = "Default"; pColors["_Color"] = Color.white; }

		public Material(Material nOther)
		{
			name = nOther.name;
			pColors = new Dictionary<string, Color>(nOther.pColors);
			pTextures = new Dictionary<string, Texture>(nOther.pTextures);
			pOffsets = new Dictionary<string, Vector2>(nOther.pOffsets);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public bool HasProperty(string nName) { return pColors.ContainsKey(nName) || pTextures.ContainsKey(nName); }
		public Color GetColor(string nName) { return pColors.TryGetValue(nName, out Color c) ? c : Color.white; }
		public void SetColor(string nName, Color nColor) { pColors[nName] = nColor; }
		public Texture GetTexture(string nName) { return pTextures.TryGetValue(nName, out Texture t) ? t : null; }
		public void SetTexture(string nName, Texture nTex) { pTextures[nName] = nTex; }
		public Vector2 GetTextureOffset(string nName) { return pOffsets.TryGetValue(nName, out Vector2 v) ? v : Vector2.zero; }
		public void SetTextureOffset(string nName, Vector2 nOffset) { pOffsets[nName] = nOffset; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pPixels;

		public Texture2D(int nWidth, int nHeight)
		{
			width = nWidth;
			height = nHeight;
			pPixels = new Color[nWidth * nHeight];
		}

		// A placeholder image: its size from the PNG header, its pixels blank.
		internal static Texture2D FromPng(string nName, byte[] nPng)
		{
			int tWidth = (nPng[16] << 24) | (nPng[17] << 16) | (nPng[18] << 8) | nPng[19];
			int tHeight = (nPng[20] << 24) | (nPng[21] << 16) | (nPng[22] << 8) | nPng[23];
			return new Texture2D(tWidth, tHeight) { name = nName };
		}

		/// <summary>
		/// Coordinates outside the texture index the array directly, so they throw or read from
		/// another row, unlike Unity, which clamps or repeats them by the wrap mode.
		/// </summary>
		public Color GetPixel(int nX, int nY) { return pPixels[nY * width + nX]; }
		public void SetPixel(int nX, int nY, Color nColor) { pPixels[nY * width + nX] = nColor; }

		public void SetPixels(int nX, int nY, int nWidth, int nHeight, Color[] nColors)
		{
			if (nColors.Length != nWidth * nHeight) throw new ArgumentException("SetPixels: wrong number of colours");
			for (int y = 0; y < nHeight; y++)
				for (int x = 0; x < nWidth; x++) pPixels[(nY + y) * width + nX + x] = nColors[y * nWidth + x];
		}

		public void Apply() { }

		// A real PNG, RGBA, rows from the top as PNG keeps them (Unity's row 0 is the bottom).
		public byte[] EncodeToPNG()
		{
			MemoryStream tRaw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				tRaw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pPixels[y * width + x];
					foreach (float f in new[] { c.r, c.g, c.b, c.a }) tRaw.WriteByte((byte)Mathf.Round(Mathf.Clamp01(f) * 255f));
				}
			}
			MemoryStream tZip = new MemoryStream();
			using (ZLibStream tZ = new ZLibStream(tZip, CompressionLevel.Optimal, true)) tRaw.WriteTo(tZ);
			MemoryStream tPng = new MemoryStream();
			tPng.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] tHead = new byte[13];
			BigEndian(tHead, 0, (uint)width);
			BigEndian(tHead, 4, (uint)height);
			tHead[8] = 8;
			tHead[9] = 6;
			Chunk(tPng, "IHDR", tHead);
			Chunk(tPng, "IDAT", tZip.ToArray());
			Chunk(tPng, "IEND", new byte[0]);
			return tPng.ToArray();
		}

		static void BigEndian(byte[] nBuf, int nAt, uint nValue)
		{
			for (int i = 0; i < 4; i++) nBuf[nAt + i] = (byte)(nValue >> (24 - 8 * i));
		}

		static void Chunk(Stream nOut, string nType, byte[] nData)
		{
			byte[] tBuf = new byte[4];
			BigEndian(tBuf, 0, (uint)nData.Length);
			nOut.Write(tBuf);
			byte[] tBody = System.Text.Encoding.ASCII.GetBytes(nType).Concat(nData).ToArray();
			nOut.Write(tBody);
			uint tCrc = 0xFFFFFFFF;
			foreach (byte b in tBody)
			{
				tCrc ^= b;
				for (int k = 0; k < 8; k++) tCrc = (tCrc & 1) != 0 ? 0xEDB88320 ^ (tCrc >> 1) : tCrc >> 1;
			}
			BigEndian(tBuf, 0, ~tCrc);
			nOut.Write(tBuf);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main { get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); } }

		public static Camera[] allCameras { get { return ((Camera[])FindObjectsOfType(typeof(Camera))).Where(c => c.enabled).ToArray(); } }

		// A pinhole camera: the screen point's ray through the camera's view.
		public Ray ScreenPointToRay(Vector3 nPos)
		{
			float tHalf = (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float tX = (nPos.x / Screen.width * 2f - 1f) * tHalf * Screen.width / Screen.height;
			float tY = (nPos.y / Screen.height * 2f - 1f) * tHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(tX, tY, 1f));
		}
	}

	public class AudioSource : Behaviour
	{
		public void Play() { }
	}

	public class AnimationClip : Object { }

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
	}

	// Keeps its clips' states and which one plays.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> pStates = new Dictionary<string, AnimationState>();
		public string playing = "";

		public AnimationState this[string nName] { get { return pStates.TryGetValue(nName, out AnimationState s) ? s : null; } }

		public void AddClip(AnimationClip nClip, string nName) { pStates[nName] = new AnimationState { name = nName }; }

		public bool Play(string nName)
		{
			if (!pStates.ContainsKey(nName)) return false;
			playing = nName;
			return true;
		}

		/// <summary>
		/// The named clip becomes the playing one at once with no fade, unlike Unity, which blends
		/// to it over the fade length.
		/// </summary>
		public void CrossFade(string nName) { Play(nName); }
		public void CrossFade(string nName, float nFade) { Play(nName); }

		internal override void Copied()
		{
			pStates = pStates.ToDictionary(p => p.Key, p => new AnimationState { name = p.Value.name, speed = p.Value.speed });
		}
	}

	public class GUISkin : Object { }

	public class GUIStyle
	{
		public string name = "";
		public GUIStyle() { }
		public GUIStyle(string nName) { name = nName; }
		public static implicit operator GUIStyle(string nName) { return new GUIStyle(nName); }
	}
}
