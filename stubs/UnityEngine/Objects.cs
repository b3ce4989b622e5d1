// Stand-in for the Unity engine: objects, components, transforms and the scene they live in.
// Only what the game's scripts call; each member does the plain thing that lets them run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string pName;
		internal bool pDead;

		public string name { get { return pName; } set { pName = value; } }

		public static implicit operator bool(Object nObj) { return !IsNull(nObj); }

		static bool IsNull(Object nObj) { return ReferenceEquals(nObj, null) || nObj.pDead; }

		public static bool operator ==(Object nA, Object nB)
		{
			if (IsNull(nA) || IsNull(nB)) return IsNull(nA) && IsNull(nB);
			return ReferenceEquals(nA, nB);
		}

		public static bool operator !=(Object nA, Object nB) { return !(nA == nB); }

		public override bool Equals(object nOther) { return nOther is Object tObj ? this == tObj : nOther == null && pDead; }

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object nOriginal) { return Scene.Copy(nOriginal, null, null); }

		public static Object Instantiate(Object nOriginal, Vector3 nPos, Quaternion nRot) { return Scene.Copy(nOriginal, nPos, nRot); }

		public static void Destroy(Object nObj) { if (!IsNull(nObj)) Scene.gDoomed.Add(nObj); }

		public static void DestroyImmediate(Object nObj) { Scene.Kill(nObj); }

		public static void DontDestroyOnLoad(Object nObj)
		{
			GameObject tGo = nObj as GameObject ?? (nObj as Component)?.gameObject;
			// The root of the object's tree is kept, so a call on a child keeps its whole tree,
			// while Unity applies this only to root objects and warns for a child.
			if (tGo != null) tGo.transform.root.gameObject.pKept = true;
		}

		public static Object[] FindObjectsOfType(Type nType)
		{
			List<Object> tFound = new List<Object>();
			foreach (GameObject tGo in Scene.gObjects.ToArray())
			{
				if (!tGo.activeInHierarchy) continue;
				if (nType.IsAssignableFrom(typeof(GameObject))) tFound.Add(tGo);
				foreach (Component tComp in tGo.pComps) if (nType.IsInstanceOfType(tComp) && !tComp.pDead) tFound.Add(tComp);
			}
			Array tArray = Array.CreateInstance(nType, tFound.Count);
			for (int i = 0; i < tFound.Count; i++) tArray.SetValue(tFound[i], i);
			return (Object[])tArray;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).FirstOrDefault() as T; }

	}

	public class GameObject : Object
	{
		internal List<Component> pComps = new List<Component>();
		internal bool pKept;
		internal bool pPrefab;
		bool pActive = true;
		Transform pTrans;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string nName)
		{
			name = nName;
			pPrefab = Scene.gBuildingPrefab;
			pTrans = new Transform();
			Attach(pTrans);
			if (!pPrefab) Scene.gObjects.Add(this);
		}

		public Transform transform { get { return pTrans; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return pActive; } }

		public bool activeInHierarchy
		{
			get { return pActive && (pTrans.parent == null || pTrans.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes here. Unity also calls OnEnable or OnDisable, and it calls Awake
		/// on components that were added while the object was inactive; this stub never awakens
		/// those.
		/// </summary>
		public void SetActive(bool nOn) { pActive = nOn; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		void Attach(Component nComp)
		{
			nComp.pGo = this;
			pComps.Add(nComp);
		}

		public Component AddComponent(Type nType)
		{
			Component tComp = (Component)Activator.CreateInstance(nType);
			Attach(tComp);
			if (!pPrefab && activeInHierarchy) Scene.Call(tComp, "Awake");
			return tComp;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string nClass) { return AddComponent(Scene.TypeNamed(nClass)); }

		public Component GetComponent(Type nType)
		{
			foreach (Component tComp in pComps) if (nType.IsInstanceOfType(tComp) && !tComp.pDead) return tComp;
			return null;
		}

		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(string nClass)
		{
			foreach (Component tComp in pComps)
				for (Type tType = tComp.GetType(); tType != null; tType = tType.BaseType)
					if (tType.Name == nClass && !tComp.pDead) return tComp;
			return null;
		}

		public void SendMessage(string nMethod) { SendMessage(nMethod, null); }

		/// <summary>
		/// A message that no component receives is ignored here, while Unity by default logs an
		/// error for it.
		/// </summary>
		public void SendMessage(string nMethod, object nValue)
		{
			foreach (Component tComp in pComps.ToArray())
			{
				MethodInfo tMethod = Scene.Method(tComp.GetType(), nMethod);
				if (tMethod == null) continue;
				tMethod.Invoke(tComp, tMethod.GetParameters().Length == 0 ? null : new object[] { nValue });
			}
		}

		public static GameObject Find(string nName)
		{
			// The whole name is matched. Unity also reads a name with '/' in it as a path down the
			// hierarchy.
			return Scene.gObjects.FirstOrDefault(g => g.name == nName && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal GameObject pGo;

		public GameObject gameObject { get { return pGo; } }
		public Transform transform { get { return pGo.transform; } }
		public Renderer renderer { get { return pGo.renderer; } }
		public Collider collider { get { return pGo.collider; } }
		public string tag { get { return pGo.tag; } set { pGo.tag = value; } }
		public new string name { get { return pGo.name; } set { pGo.name = value; } }

		public Component GetComponent(Type nType) { return pGo.GetComponent(nType); }
		public T GetComponent<T>() where T : Component { return pGo.GetComponent<T>(); }
		public Component GetComponent(string nClass) { return pGo.GetComponent(nClass); }
		public void SendMessage(string nMethod) { pGo.SendMessage(nMethod); }
		public void SendMessage(string nMethod, object nValue) { pGo.SendMessage(nMethod, nValue); }

		// Called on the copy after Instantiate copied the fields, for state that must not be shared.
		internal virtual void Copied() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool pStarted;
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator nRoutine)
		{
			Coroutine tRoutine = new Coroutine(this, nRoutine);
			if (tRoutine.Step()) Scene.gRoutines.Add(tRoutine);
			return tRoutine;
		}

	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour pOwner;
		Stack<IEnumerator> pStack = new Stack<IEnumerator>();

		internal Coroutine(MonoBehaviour nOwner, IEnumerator nRoutine)
		{
			pOwner = nOwner;
			pStack.Push(nRoutine);
		}

		// Runs until the next yield that waits; false once finished.
		internal bool Step()
		{
			while (pStack.Count > 0)
			{
				object tWait = pStack.Peek().Current;
				if (tWait is WWW tWWW && !tWWW.isDone) return true;
				if (!pStack.Peek().MoveNext())
				{
					pStack.Pop();
					continue;
				}
				// A yielded Coroutine waits only one frame here, while Unity waits until that
				// coroutine ends.
				if (pStack.Peek().Current is IEnumerator tInner)
				{
					pStack.Push(tInner);
					continue;
				}
				return true;
			}
			return false;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> pChildren = new List<Transform>();
		Transform pParent;

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return pParent; }
			set
			{
				Vector3 tPos = position;
				Quaternion tRot = rotation;
				if (pParent != null) pParent.pChildren.Remove(this);
				pParent = value;
				if (pParent != null) pParent.pChildren.Add(this);
				// Only position and rotation are kept in world space. Unity also adjusts
				// localScale to keep the world scale.
				position = tPos;
				rotation = tRot;
			}
		}

		internal void SetParentLocal(Transform nParent)
		{
			pParent = nParent;
			if (nParent != null) nParent.pChildren.Add(this);
		}

		public Transform root { get { return pParent == null ? this : pParent.root; } }
		public IEnumerator GetEnumerator() { return pChildren.ToList().GetEnumerator(); }

		public Vector3 lossyScale
		{
			get
			{
				Vector3 tUp = pParent == null ? Vector3.one : pParent.lossyScale;
				return new Vector3(tUp.x * localScale.x, tUp.y * localScale.y, tUp.z * localScale.z);
			}
		}

		public Vector3 position
		{
			get { return pParent == null ? localPosition : pParent.TransformPoint(localPosition); }
			set { localPosition = pParent == null ? value : pParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return pParent == null ? localRotation : pParent.rotation * localRotation; }
			set { localRotation = pParent == null ? value : Quaternion.Inverse(pParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 nLocal)
		{
			Vector3 tScale = lossyScale;
			return rotation * new Vector3(nLocal.x * tScale.x, nLocal.y * tScale.y, nLocal.z * tScale.z) + position;
		}

		public Vector3 InverseTransformPoint(Vector3 nWorld)
		{
			Vector3 tLocal = Quaternion.Inverse(rotation) * (nWorld - position);
			Vector3 tScale = lossyScale;
			return new Vector3(tLocal.x / tScale.x, tLocal.y / tScale.y, tLocal.z / tScale.z);
		}

		public Transform Find(string nPath)
		{
			Transform tAt = this;
			foreach (string tName in nPath.Split('/'))
			{
				tAt = tAt.pChildren.FirstOrDefault(c => c.gameObject.name == tName);
				if (tAt == null) return null;
			}
			return tAt;
		}

		public Transform FindChild(string nPath) { return Find(nPath); }

		public void LookAt(Vector3 nTarget) { LookAt(nTarget, Vector3.up); }

		public void LookAt(Vector3 nTarget, Vector3 nUp)
		{
			Vector3 tDir = nTarget - position;
			if (tDir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(tDir, nUp);
		}

		public void Rotate(float nX, float nY, float nZ) { Rotate(new Vector3(nX, nY, nZ), Space.Self); }

		public void Rotate(Vector3 nEuler, Space nSpace)
		{
			if (nSpace == Space.Self) localRotation = localRotation * Quaternion.Euler(nEuler);
			else rotation = Quaternion.Euler(nEuler) * rotation;
		}
	}

	public enum Space { World, Self }

	// The live scene: every object outside the prefabs, and what the frame does with them.
	internal static class Scene
	{
		internal static List<GameObject> gObjects = new List<GameObject>();
		internal static List<Object> gDoomed = new List<Object>();
		internal static List<Coroutine> gRoutines = new List<Coroutine>();
		internal static bool gBuildingPrefab;
		static Dictionary<(Type, string), MethodInfo> gMethods = new Dictionary<(Type, string), MethodInfo>();
		static Dictionary<string, Type> gTypes = new Dictionary<string, Type>();

		internal static Type TypeNamed(string nName)
		{
			if (gTypes.TryGetValue(nName, out Type tType)) return tType;
			foreach (Assembly tAsm in AppDomain.CurrentDomain.GetAssemblies())
			{
				tType = tAsm.GetTypes().FirstOrDefault(t => t.Name == nName && typeof(Component).IsAssignableFrom(t));
				if (tType != null) break;
			}
			if (tType == null) throw new ArgumentException("No component class named " + nName);
			return gTypes[nName] = tType;
		}

		// Unity's messages: the nearest declaration up the class chain, public or not.
		internal static MethodInfo Method(Type nType, string nName)
		{
			if (gMethods.TryGetValue((nType, nName), out MethodInfo tGot)) return tGot;
			for (Type tType = nType; tType != null && tGot == null; tType = tType.BaseType)
				tGot = tType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == nName && m.GetParameters().Length <= 1);
			return gMethods[(nType, nName)] = tGot;
		}

		internal static void Call(Component nComp, string nName)
		{
			MethodInfo tMethod = Method(nComp.GetType(), nName);
			if (tMethod == null || tMethod.GetParameters().Length > 0) return;
			object tResult;
			// As in Unity, a script's exception is logged and the frame goes on.
			try { tResult = tMethod.Invoke(nComp, null); }
			catch (TargetInvocationException e)
			{
				Host.Errors.Add(e.InnerException);
				Host.Print(e.InnerException.ToString());
				return;
			}
			if (tResult is IEnumerator tRoutine && nComp is MonoBehaviour tMono) tMono.StartCoroutine(tRoutine);
		}

		static bool Runs(MonoBehaviour nMono)
		{
			return !nMono.pDead && nMono.enabled && nMono.gameObject != null && !nMono.gameObject.pDead && nMono.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> Behaviours()
		{
			return gObjects.ToArray().SelectMany(g => g.pComps.ToArray()).OfType<MonoBehaviour>().ToList();
		}

		internal static void Frame()
		{
			for (int tPass = 0; tPass < 10; tPass++)
			{
				List<MonoBehaviour> tNew = Behaviours().Where(m => !m.pStarted && Runs(m)).ToList();
				if (tNew.Count == 0) break;
				foreach (MonoBehaviour tMono in tNew)
				{
					tMono.pStarted = true;
					Call(tMono, "Start");
				}
			}
			List<MonoBehaviour> tAll = Behaviours();
			foreach (MonoBehaviour tMono in tAll) if (tMono.pStarted && Runs(tMono)) Call(tMono, "Update");
			// A coroutine stops here when its behaviour is disabled, while Unity keeps it running
			// until the object is deactivated or the behaviour is destroyed.
			foreach (Coroutine tRoutine in gRoutines.ToArray())
				if (!Runs(tRoutine.pOwner) || !tRoutine.Step()) gRoutines.Remove(tRoutine);
			foreach (MonoBehaviour tMono in tAll) if (tMono.pStarted && Runs(tMono)) Call(tMono, "LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it for each GUI event, layout and
			// repaint included.
			foreach (MonoBehaviour tMono in tAll) if (tMono.pStarted && Runs(tMono))
			{
				GUI.matrix = Matrix4x4.identity;
				GUI.color = Color.white;
				Call(tMono, "OnGUI");
			}
			GUI.EndFrame();
			while (gDoomed.Count > 0)
			{
				Object tObj = gDoomed[0];
				gDoomed.RemoveAt(0);
				Kill(tObj);
			}
		}

		internal static void Kill(Object nObj)
		{
			if (nObj is GameObject tGo)
			{
				foreach (Transform tChild in tGo.transform.pChildren.ToArray()) Kill(tChild.gameObject);
				if (tGo.transform.parent != null) tGo.transform.parent.pChildren.Remove(tGo.transform);
				foreach (Component tComp in tGo.pComps) tComp.pDead = true;
				gObjects.Remove(tGo);
			}
			else if (nObj is Component tComp && tComp.gameObject != null) tComp.gameObject.pComps.Remove(tComp);
			nObj.pDead = true;
		}

		internal static void LoadLevel(string nName)
		{
			foreach (GameObject tGo in gObjects.ToArray())
				if (tGo.transform.parent == null && !tGo.pKept) Kill(tGo);
			gRoutines.RemoveAll(r => r.pOwner.pDead);
		}

		internal static void Clear()
		{
			foreach (GameObject tGo in gObjects.ToArray()) if (tGo.transform.parent == null) Kill(tGo);
			gObjects.Clear();
			gDoomed.Clear();
			gRoutines.Clear();
		}

		// Instantiate: the object's tree copied, fields copied, references inside the tree pointed at the copy.
		internal static Object Copy(Object nOriginal, Vector3? nPos, Quaternion? nRot)
		{
			GameObject tSource = nOriginal as GameObject ?? ((Component)nOriginal).gameObject;
			Dictionary<Object, Object> tMap = new Dictionary<Object, Object>();
			bool tWas = gBuildingPrefab;
			gBuildingPrefab = false;
			GameObject tCopy = CopyTree(tSource, null, tMap);
			gBuildingPrefab = tWas;
			tCopy.name = tSource.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> tPair in tMap)
				if (tPair.Key is Component tFrom && !(tFrom is Transform)) CopyFields(tFrom, (Component)tPair.Value, tMap);
			if (nPos.HasValue) tCopy.transform.position = nPos.Value;
			if (nRot.HasValue) tCopy.transform.rotation = nRot.Value;
			foreach (Component tComp in tMap.Values.OfType<Component>().ToList()) tComp.Copied();
			foreach (Component tComp in tMap.Values.OfType<Component>().ToList())
				if (tComp.gameObject.activeInHierarchy) Call(tComp, "Awake");
			return nOriginal is GameObject ? tCopy : tMap[nOriginal];
		}

		static GameObject CopyTree(GameObject nFrom, Transform nParent, Dictionary<Object, Object> nMap)
		{
			GameObject tTo = new GameObject(nFrom.name);
			nMap[nFrom] = tTo;
			nMap[nFrom.transform] = tTo.transform;
			tTo.layer = nFrom.layer;
			tTo.tag = nFrom.tag;
			tTo.SetActive(nFrom.activeSelf);
			tTo.transform.SetParentLocal(nParent);
			tTo.transform.localPosition = nFrom.transform.localPosition;
			tTo.transform.localRotation = nFrom.transform.localRotation;
			tTo.transform.localScale = nFrom.transform.localScale;
			foreach (Component tComp in nFrom.pComps)
			{
				if (tComp is Transform) continue;
				Component tNew = (Component)Activator.CreateInstance(tComp.GetType());
				tNew.pGo = tTo;
				tTo.pComps.Add(tNew);
				nMap[tComp] = tNew;
			}
			foreach (Transform tChild in nFrom.transform.pChildren) CopyTree(tChild.gameObject, tTo.transform, nMap);
			return tTo;
		}

		internal static IEnumerable<FieldInfo> Fields(Type nType)
		{
			for (Type tType = nType; tType != null && tType != typeof(Component) && tType != typeof(Object); tType = tType.BaseType)
				foreach (FieldInfo tField in tType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return tField;
		}

		static void CopyFields(Component nFrom, Component nTo, Dictionary<Object, Object> nMap)
		{
			// Every instance field is copied here, private ones too, while Unity copies only
			// serialized fields. Arrays of other element types, and lists, are shared with the
			// original instead of copied, so a change through one shows in the other.
			foreach (FieldInfo tField in Fields(nFrom.GetType()))
			{
				if (tField.Name == "pStarted") continue;
				tField.SetValue(nTo, Remap(tField.GetValue(nFrom), nMap));
			}
		}

		static object Remap(object nValue, Dictionary<Object, Object> nMap)
		{
			if (nValue is Object tObj && nMap.TryGetValue(tObj, out Object tMapped)) return tMapped;
			if (nValue is Array tArray && typeof(Object).IsAssignableFrom(tArray.GetType().GetElementType()))
			{
				Array tNew = (Array)tArray.Clone();
				for (int i = 0; i < tNew.Length; i++) tNew.SetValue(Remap(tNew.GetValue(i), nMap), i);
				return tNew;
			}
			return nValue;
		}
	}
}
