// Stand-in for Unity's maths types (Vector2/3, Quaternion, Mathf, Random, Color, Rect, Matrix4x4, Ray, LayerMask):
// plain structs with Unity's conventions (left-handed, y up, z forward; Euler applies Z, then X, then Y).
namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float nX, float nY, float nZ) { x = nX; y = nY; z = nZ; }
		public Vector3(float nX, float nY) { x = nX; y = nY; z = 0f; }

		public float this[int nIndex]
		{
			get { return nIndex == 0 ? x : nIndex == 1 ? y : nIndex == 2 ? z : throw new System.IndexOutOfRangeException(); }
			set { if (nIndex == 0) x = value; else if (nIndex == 1) y = value; else if (nIndex == 2) z = value; else throw new System.IndexOutOfRangeException(); }
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { return Normalize(this); } }
		public void Normalize() { this = Normalize(this); }

		public static Vector3 Normalize(Vector3 nV)
		{
			float tMag = nV.magnitude;
			return tMag > 1E-05f ? nV / tMag : zero;
		}
		public static float Distance(Vector3 nA, Vector3 nB) { return (nA - nB).magnitude; }
		public static float Dot(Vector3 nA, Vector3 nB) { return nA.x * nB.x + nA.y * nB.y + nA.z * nB.z; }
		public static Vector3 Cross(Vector3 nA, Vector3 nB)
		{
			return new Vector3(nA.y * nB.z - nA.z * nB.y, nA.z * nB.x - nA.x * nB.z, nA.x * nB.y - nA.y * nB.x);
		}
		public static Vector3 Min(Vector3 nA, Vector3 nB) { return new Vector3(Mathf.Min(nA.x, nB.x), Mathf.Min(nA.y, nB.y), Mathf.Min(nA.z, nB.z)); }
		public static Vector3 Max(Vector3 nA, Vector3 nB) { return new Vector3(Mathf.Max(nA.x, nB.x), Mathf.Max(nA.y, nB.y), Mathf.Max(nA.z, nB.z)); }

		public static Vector3 operator +(Vector3 nA, Vector3 nB) { return new Vector3(nA.x + nB.x, nA.y + nB.y, nA.z + nB.z); }
		public static Vector3 operator -(Vector3 nA, Vector3 nB) { return new Vector3(nA.x - nB.x, nA.y - nB.y, nA.z - nB.z); }
		public static Vector3 operator -(Vector3 nA) { return new Vector3(-nA.x, -nA.y, -nA.z); }
		public static Vector3 operator *(Vector3 nA, float nD) { return new Vector3(nA.x * nD, nA.y * nD, nA.z * nD); }
		public static Vector3 operator *(float nD, Vector3 nA) { return new Vector3(nA.x * nD, nA.y * nD, nA.z * nD); }
		public static Vector3 operator /(Vector3 nA, float nD) { return new Vector3(nA.x / nD, nA.y / nD, nA.z / nD); }
		public static bool operator ==(Vector3 nA, Vector3 nB) { return (nA - nB).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 nA, Vector3 nB) { return !(nA == nB); }
		public override bool Equals(object nOther) { return nOther is Vector3 tV && x == tV.x && y == tV.y && z == tV.z; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float nX, float nY) { x = nX; y = nY; }

		public float this[int nIndex]
		{
			get { return nIndex == 0 ? x : nIndex == 1 ? y : throw new System.IndexOutOfRangeException(); }
			set { if (nIndex == 0) x = value; else if (nIndex == 1) y = value; else throw new System.IndexOutOfRangeException(); }
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)System.Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float tMag = magnitude; return tMag > 1E-05f ? this / tMag : zero; } }

		public static Vector2 operator +(Vector2 nA, Vector2 nB) { return new Vector2(nA.x + nB.x, nA.y + nB.y); }
		public static Vector2 operator -(Vector2 nA, Vector2 nB) { return new Vector2(nA.x - nB.x, nA.y - nB.y); }
		public static Vector2 operator -(Vector2 nA) { return new Vector2(-nA.x, -nA.y); }
		public static Vector2 operator *(Vector2 nA, float nD) { return new Vector2(nA.x * nD, nA.y * nD); }
		public static Vector2 operator *(float nD, Vector2 nA) { return new Vector2(nA.x * nD, nA.y * nD); }
		public static Vector2 operator /(Vector2 nA, float nD) { return new Vector2(nA.x / nD, nA.y / nD); }
		public static bool operator ==(Vector2 nA, Vector2 nB) { return (nA - nB).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 nA, Vector2 nB) { return !(nA == nB); }
		public static implicit operator Vector2(Vector3 nV) { return new Vector2(nV.x, nV.y); }
		public static implicit operator Vector3(Vector2 nV) { return new Vector3(nV.x, nV.y, 0f); }
		public override bool Equals(object nOther) { return nOther is Vector2 tV && x == tV.x && y == tV.y; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float nX, float nY, float nZ, float nW) { x = nX; y = nY; z = nZ; w = nW; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float nAngle, Vector3 nAxis)
		{
			Vector3 tAxis = nAxis.normalized;
			float tHalf = nAngle * Mathf.Deg2Rad * 0.5f;
			float tSin = (float)System.Math.Sin(tHalf);
			return new Quaternion(tAxis.x * tSin, tAxis.y * tSin, tAxis.z * tSin, (float)System.Math.Cos(tHalf));
		}

		public static Quaternion Euler(float nX, float nY, float nZ)
		{
			return AngleAxis(nY, Vector3.up) * AngleAxis(nX, Vector3.right) * AngleAxis(nZ, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 nEuler) { return Euler(nEuler.x, nEuler.y, nEuler.z); }

		public Vector3 eulerAngles
		{
			get
			{
				float tM12 = 2f * (y * z - w * x);
				float tX, tY, tZ;
				if (tM12 < 0.999999f && tM12 > -0.999999f)
				{
					tX = (float)System.Math.Asin(-tM12);
					tY = (float)System.Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					tZ = (float)System.Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					tX = tM12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
					tY = (float)System.Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					tZ = 0f;
				}
				return new Vector3(Mathf.Repeat(tX * Mathf.Rad2Deg, 360f), Mathf.Repeat(tY * Mathf.Rad2Deg, 360f), Mathf.Repeat(tZ * Mathf.Rad2Deg, 360f));
			}
		}

		public static Quaternion LookRotation(Vector3 nForward) { return LookRotation(nForward, Vector3.up); }
		/// <summary>
		/// A zero nForward returns identity silently here, while Unity also logs a message about a
		/// zero viewing vector.
		/// </summary>
		public static Quaternion LookRotation(Vector3 nForward, Vector3 nUp)
		{
			Vector3 tZ = nForward.normalized;
			if (tZ.sqrMagnitude == 0f) return identity;
			Vector3 tX = Vector3.Cross(nUp, tZ);
			if (tX.sqrMagnitude < 1E-10f) tX = Vector3.right - tZ * Vector3.Dot(Vector3.right, tZ);
			tX.Normalize();
			Vector3 tY = Vector3.Cross(tZ, tX);
			// Matrix with columns tX, tY, tZ to a quaternion.
			float tTrace = tX.x + tY.y + tZ.z;
			Quaternion tQ;
			if (tTrace > 0f)
			{
				float tS = (float)System.Math.Sqrt(tTrace + 1f) * 2f;
				tQ = new Quaternion((tY.z - tZ.y) / tS, (tZ.x - tX.z) / tS, (tX.y - tY.x) / tS, 0.25f * tS);
			}
			else if (tX.x > tY.y && tX.x > tZ.z)
			{
				float tS = (float)System.Math.Sqrt(1f + tX.x - tY.y - tZ.z) * 2f;
				tQ = new Quaternion(0.25f * tS, (tY.x + tX.y) / tS, (tZ.x + tX.z) / tS, (tY.z - tZ.y) / tS);
			}
			else if (tY.y > tZ.z)
			{
				float tS = (float)System.Math.Sqrt(1f + tY.y - tX.x - tZ.z) * 2f;
				tQ = new Quaternion((tY.x + tX.y) / tS, 0.25f * tS, (tZ.y + tY.z) / tS, (tZ.x - tX.z) / tS);
			}
			else
			{
				float tS = (float)System.Math.Sqrt(1f + tZ.z - tX.x - tY.y) * 2f;
				tQ = new Quaternion((tZ.x + tX.z) / tS, (tZ.y + tY.z) / tS, 0.25f * tS, (tX.y - tY.x) / tS);
			}
			return tQ;
		}

		public static float Dot(Quaternion nA, Quaternion nB) { return nA.x * nB.x + nA.y * nB.y + nA.z * nB.z + nA.w * nB.w; }

		public static Quaternion Inverse(Quaternion nQ) { return new Quaternion(-nQ.x, -nQ.y, -nQ.z, nQ.w); }

		public static Quaternion Lerp(Quaternion nA, Quaternion nB, float nT)
		{
			nT = Mathf.Clamp01(nT);
			float tSign = Dot(nA, nB) < 0f ? -1f : 1f;
			Quaternion tQ = new Quaternion(nA.x + (tSign * nB.x - nA.x) * nT, nA.y + (tSign * nB.y - nA.y) * nT,
				nA.z + (tSign * nB.z - nA.z) * nT, nA.w + (tSign * nB.w - nA.w) * nT);
			float tLen = (float)System.Math.Sqrt(Dot(tQ, tQ));
			return new Quaternion(tQ.x / tLen, tQ.y / tLen, tQ.z / tLen, tQ.w / tLen);
		}


		public static Quaternion operator *(Quaternion nA, Quaternion nB)
		{
			return new Quaternion(
				nA.w * nB.x + nA.x * nB.w + nA.y * nB.z - nA.z * nB.y,
				nA.w * nB.y + nA.y * nB.w + nA.z * nB.x - nA.x * nB.z,
				nA.w * nB.z + nA.z * nB.w + nA.x * nB.y - nA.y * nB.x,
				nA.w * nB.w - nA.x * nB.x - nA.y * nB.y - nA.z * nB.z);
		}

		public static Vector3 operator *(Quaternion nQ, Vector3 nV)
		{
			// v + 2w(q x v) + 2 q x (q x v)
			Vector3 tQ = new Vector3(nQ.x, nQ.y, nQ.z);
			Vector3 tT = Vector3.Cross(tQ, nV) * 2f;
			return nV + tT * nQ.w + Vector3.Cross(tQ, tT);
		}

		public static bool operator ==(Quaternion nA, Quaternion nB) { return Dot(nA, nB) > 0.999999f; }
		public static bool operator !=(Quaternion nA, Quaternion nB) { return !(nA == nB); }
		public override bool Equals(object nOther) { return nOther is Quaternion tQ && x == tQ.x && y == tQ.y && z == tQ.z && w == tQ.w; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public const float Infinity = float.PositiveInfinity;

		public static float Sin(float nF) { return (float)System.Math.Sin(nF); }
		public static float Cos(float nF) { return (float)System.Math.Cos(nF); }
		public static float Atan2(float nY, float nX) { return (float)System.Math.Atan2(nY, nX); }
		public static float Abs(float nF) { return System.Math.Abs(nF); }
		public static int Abs(int nI) { return System.Math.Abs(nI); }
		public static float Min(float nA, float nB) { return nA < nB ? nA : nB; }
		public static int Min(int nA, int nB) { return nA < nB ? nA : nB; }
		public static float Max(float nA, float nB) { return nA > nB ? nA : nB; }
		public static int Max(int nA, int nB) { return nA > nB ? nA : nB; }
		public static float Clamp01(float nF) { return nF < 0f ? 0f : nF > 1f ? 1f : nF; }
		public static float Round(float nF) { return (float)System.Math.Round(nF); }
		public static float Repeat(float nT, float nLength) { return nT - (float)System.Math.Floor(nT / nLength) * nLength; }
	}

	public static class Random
	{
		static System.Random gRand = new System.Random();
		static int gSeed;

		public static int seed
		{
			get { return gSeed; }
			// Numbers come from System.Random, so a given seed repeats this stub's own sequence
			// but never Unity's.
			set { gSeed = value; gRand = new System.Random(value); }
		}

		// 0 to 1, both ends included.
		public static float value { get { return gRand.Next(0, 16777217) / 16777216f; } }

		public static float Range(float nMin, float nMax) { return nMin + (nMax - nMin) * value; }
		/// <summary>
		/// If nMin is above nMax, System.Random.Next throws ArgumentOutOfRangeException here, where
		/// Unity returns a number between the two.
		/// </summary>
		public static int Range(int nMin, int nMax) { return gRand.Next(nMin, nMax); }
	}

	public struct Color
	{
		public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }

		public float r, g, b, a;

		public Color(float nR, float nG, float nB, float nA) { r = nR; g = nG; b = nB; a = nA; }
		public Color(float nR, float nG, float nB) { r = nR; g = nG; b = nB; a = 1f; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

		public static bool operator ==(Color nA, Color nB)
		{
			float tR = nA.r - nB.r, tG = nA.g - nB.g, tB = nA.b - nB.b, tA = nA.a - nB.a;
			return tR * tR + tG * tG + tB * tB + tA * tA < 9.99999944E-11f;
		}
		public static bool operator !=(Color nA, Color nB) { return !(nA == nB); }
		public override bool Equals(object nOther) { return nOther is Color tC && r == tC.r && g == tC.g && b == tC.b && a == tC.a; }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float nX, float nY, float nWidth, float nHeight) { x = nX; y = nY; width = nWidth; height = nHeight; }

		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

		public float this[int nRow, int nCol]
		{
			get
			{
				switch (nRow * 4 + nCol)
				{
					case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
					case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
					case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
					case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
					default: throw new System.IndexOutOfRangeException();
				}
			}
			set
			{
				switch (nRow * 4 + nCol)
				{
					case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
					case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
					case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
					case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
					default: throw new System.IndexOutOfRangeException();
				}
			}
		}

		public static Matrix4x4 identity
		{
			get { Matrix4x4 tM = new Matrix4x4(); tM.m00 = 1f; tM.m11 = 1f; tM.m22 = 1f; tM.m33 = 1f; return tM; }
		}

		// Translation, then rotation, then scale, as Unity's TRS (what GUI rotation about a pivot is made from).
		public static Matrix4x4 TRS(Vector3 nPos, Quaternion nRot, Vector3 nScale)
		{
			Matrix4x4 tM = identity;
			Vector3 tX = nRot * Vector3.right * nScale.x, tY = nRot * Vector3.up * nScale.y, tZ = nRot * Vector3.forward * nScale.z;
			tM.m00 = tX.x; tM.m10 = tX.y; tM.m20 = tX.z;
			tM.m01 = tY.x; tM.m11 = tY.y; tM.m21 = tY.z;
			tM.m02 = tZ.x; tM.m12 = tZ.y; tM.m22 = tZ.z;
			tM.m03 = nPos.x; tM.m13 = nPos.y; tM.m23 = nPos.z;
			return tM;
		}

		public static Matrix4x4 operator *(Matrix4x4 nA, Matrix4x4 nB)
		{
			Matrix4x4 tM = new Matrix4x4();
			for (int tRow = 0; tRow < 4; tRow++)
				for (int tCol = 0; tCol < 4; tCol++)
					tM[tRow, tCol] = nA[tRow, 0] * nB[0, tCol] + nA[tRow, 1] * nB[1, tCol] + nA[tRow, 2] * nB[2, tCol] + nA[tRow, 3] * nB[3, tCol];
			return tM;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		Vector3 pDirection;

		public Ray(Vector3 nOrigin, Vector3 nDirection) { origin = nOrigin; pDirection = nDirection.normalized; }

		public Vector3 direction { get { return pDirection; } set { pDirection = value.normalized; } }

		public Vector3 GetPoint(float nDistance) { return origin + pDirection * nDistance; }
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask nMask) { return nMask.value; }
		public static implicit operator LayerMask(int nValue) { LayerMask tMask; tMask.value = nValue; return tMask; }
	}
}
