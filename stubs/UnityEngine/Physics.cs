// Stand-in for the Unity engine's physics: raycasts against the colliders' bounding boxes, and
// against a mesh collider's triangles. No forces, no rigid bodies.
using System;
using System.Linq;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 nCenter, Vector3 nSize)
		{
			center = nCenter;
			size = nSize;
		}

		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;

		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		// The local box's eight corners through the transform, boxed again in world axes.
		public Bounds bounds
		{
			get
			{
				Bounds tLocal = LocalBounds;
				Vector3 tMin = Vector3.one * float.MaxValue, tMax = Vector3.one * float.MinValue;
				for (int i = 0; i < 8; i++)
				{
					Vector3 tCorner = tLocal.center + new Vector3(
						(i & 1) == 0 ? -tLocal.extents.x : tLocal.extents.x,
						(i & 2) == 0 ? -tLocal.extents.y : tLocal.extents.y,
						(i & 4) == 0 ? -tLocal.extents.z : tLocal.extents.z);
					Vector3 tWorld = transform.TransformPoint(tCorner);
					tMin = Vector3.Min(tMin, tWorld);
					tMax = Vector3.Max(tMax, tWorld);
				}
				return new Bounds((tMin + tMax) * 0.5f, tMax - tMin);
			}
		}

		internal virtual bool Hit(Ray nRay, float nMax, out RaycastHit nHit)
		{
			nHit = new RaycastHit();
			// A rotated box is tested as its axis-aligned box in world space, so it is hit over a
			// wider region than in Unity, which tests the oriented box.
			Bounds tBox = bounds;
			float tNear = 0f, tFar = nMax;
			int tAxis = -1;
			float tSign = 0f;
			for (int a = 0; a < 3; a++)
			{
				float tO = nRay.origin[a], tD = nRay.direction[a];
				if (Mathf.Abs(tD) < 1e-8f)
				{
					if (tO < tBox.min[a] || tO > tBox.max[a]) return false;
					continue;
				}
				float t1 = (tBox.min[a] - tO) / tD, t2 = (tBox.max[a] - tO) / tD;
				float tSide = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; tSide = 1f; }
				if (t1 > tNear) { tNear = t1; tAxis = a; tSign = tSide; }
				tFar = Mathf.Min(tFar, t2);
				if (tNear > tFar) return false;
			}
			// A ray that starts inside a box doesn't hit it, as in Unity; a mesh goes on to its triangles.
			if (tAxis < 0 && !(this is MeshCollider)) return false;
			Vector3 tNormal = Vector3.zero;
			if (tAxis >= 0) tNormal[tAxis] = tSign;
			nHit = new RaycastHit { point = nRay.GetPoint(tNear), normal = tNormal, distance = tNear, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds LocalBounds { get { return sharedMesh == null ? base.LocalBounds : sharedMesh.bounds; } }

		// The box first, then the nearest triangle, with its texture coordinate. The ray goes into
		// the mesh's space once; a point's parameter along it is the same in both spaces.
		internal override bool Hit(Ray nRay, float nMax, out RaycastHit nHit)
		{
			if (!base.Hit(nRay, nMax, out nHit)) return false;
			Vector3 tOrigin = transform.InverseTransformPoint(nRay.origin);
			Vector3 tDir = transform.InverseTransformPoint(nRay.origin + nRay.direction) - tOrigin;
			Vector3[] tVerts = sharedMesh.vertices;
			int[] tTris = sharedMesh.triangles;
			int tBest = -1;
			float tBestT = nMax, tBestU = 0f, tBestV = 0f;
			for (int i = 0; i + 2 < tTris.Length; i += 3)
			{
				Vector3 a = tVerts[tTris[i]];
				Vector3 tE1 = tVerts[tTris[i + 1]] - a, tE2 = tVerts[tTris[i + 2]] - a;
				Vector3 tP = Vector3.Cross(tDir, tE2);
				float tDet = Vector3.Dot(tE1, tP);
				// Both faces of a triangle are hit here, and the normal is turned toward the ray
				// further down. Unity's mesh raycasts skip back faces by default.
				if (Mathf.Abs(tDet) < 1e-9f) continue;
				Vector3 tS = tOrigin - a;
				float u = Vector3.Dot(tS, tP) / tDet;
				if (u < 0f || u > 1f) continue;
				Vector3 tQ = Vector3.Cross(tS, tE1);
				float v = Vector3.Dot(tDir, tQ) / tDet;
				if (v < 0f || u + v > 1f) continue;
				float t = Vector3.Dot(tE2, tQ) / tDet;
				if (t < 0f || t > tBestT || (tBest >= 0 && t == tBestT)) continue;
				tBest = i;
				tBestT = t;
				tBestU = u;
				tBestV = v;
			}
			if (tBest < 0) return false;
			Vector3 tA = transform.TransformPoint(tVerts[tTris[tBest]]);
			Vector3 tNormal = Vector3.Cross(transform.TransformPoint(tVerts[tTris[tBest + 1]]) - tA, transform.TransformPoint(tVerts[tTris[tBest + 2]]) - tA).normalized;
			if (Vector3.Dot(tNormal, nRay.direction) > 0f) tNormal = -tNormal;
			Vector2 tUV = Vector2.zero;
			if (sharedMesh.uv.Length == tVerts.Length)
				tUV = sharedMesh.uv[tTris[tBest]] * (1f - tBestU - tBestV) + sharedMesh.uv[tTris[tBest + 1]] * tBestU + sharedMesh.uv[tTris[tBest + 2]] * tBestV;
			nHit = new RaycastHit { point = nRay.GetPoint(tBestT), normal = tNormal, distance = tBestT, collider = this, textureCoord = tUV };
			return true;
		}
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center;
		public CollisionFlags collisionFlags;

		internal override Bounds LocalBounds { get { return new Bounds(center, new Vector3(radius * 2f, height, radius * 2f)); } }

		// Sideways, then up or down, each part only as far as no collider stands within reach of the centre.
		public CollisionFlags Move(Vector3 nMotion)
		{
			collisionFlags = CollisionFlags.None;
			Vector3 tSide = new Vector3(nMotion.x, 0f, nMotion.z), tUp = new Vector3(0f, nMotion.y, 0f);
			// A blocked part doesn't move at all here, while Unity moves up to the contact and
			// slides along it.
			if (Blocked(tSide, radius)) collisionFlags |= CollisionFlags.Sides;
			else transform.position += tSide;
			if (Blocked(tUp, height * 0.5f)) collisionFlags |= nMotion.y > 0f ? CollisionFlags.Above : CollisionFlags.Below;
			else transform.position += tUp;
			return collisionFlags;
		}

		// A ray from the centre starts inside this controller's own box, so it never meets it.
		bool Blocked(Vector3 nMotion, float nReach)
		{
			return nMotion.sqrMagnitude > 0f && Physics.Raycast(transform.TransformPoint(center), nMotion, out RaycastHit tHit, nMotion.magnitude + nReach);
		}
	}

	public class ControllerColliderHit
	{
		public Collider collider;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Vector2 textureCoord;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;

		public static bool Raycast(Vector3 nOrigin, Vector3 nDir, out RaycastHit nHit, float nDist = Mathf.Infinity, int nMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(nOrigin, nDir), out nHit, nDist, nMask);
		}

		public static bool Raycast(Ray nRay, out RaycastHit nHit, float nDist = Mathf.Infinity, int nMask = DefaultRaycastLayers)
		{
			nHit = new RaycastHit();
			bool tAny = false;
			foreach (Collider tCol in Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>())
			{
				if (!tCol.enabled || ((1 << tCol.gameObject.layer) & nMask) == 0) continue;
				if (tCol.Hit(nRay, nDist, out RaycastHit tHit) && (!tAny || tHit.distance < nHit.distance))
				{
					nHit = tHit;
					tAny = true;
				}
			}
			return tAny;
		}
	}
}
