// Stand-in for the Unity engine (UnityEngine): the host that runs the scene. It keeps the scene's
// objects, sends the script messages (Awake, OnEnable, Start, Update, ...), runs coroutines,
// Invokes and the frame loop, destroys objects and clones prefabs. Tests and the example drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050 // [Serializable]/[NonSerialized] are read as Unity reads them

namespace UnityEngine
{
	/// <summary>
	/// Stands in for Unity's player loop, driven by hand: tests queue keys with PressKey and call
	/// Frame or Run, and each Frame advances Host.time by FrameTime times Time.timeScale, then runs
	/// pending Starts, FixedUpdate steps, Update, ready coroutines, due Invokes, LateUpdate, the
	/// main camera's OnPostRender and due destroys. Refresh keeps the live list in step with each
	/// object's active state, and Reset clears the scene, pending work, input and clocks between
	/// tests.
	/// </summary>
	public static class Host
	{
		// Seconds of game time that one Frame() covers before Time.timeScale.
		public static float FrameTime = 1f / 30f;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
		internal static double time, fixedTime;
		internal static int frame;

		internal class PendingInvoke { public MonoBehaviour target; public string method; public double due; }

		// A GameObject kept outside the scene, as an asset is: its scripts get no messages.
		public static GameObject CreatePrefab(string name) => new GameObject(name, true);

		public static void PressKey(KeyCode key) => Input.pressed.Add(key);

		public static void Run(float seconds)
		{
			// The small subtraction keeps float error from adding a frame: Run(1f) at 1/30 s gives
			// 30 frames, not 31.
			int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Frame()
		{
			frame++;
			float dt = FrameTime * Time.timeScale;
			Time.deltaTime = dt;
			Time.unscaledDeltaTime = FrameTime;
			time += dt;
			Input.down.Clear();
			// A key queued by PressKey reads as down for exactly the next Frame; nothing else
			// feeds Input.
			Input.down.UnionWith(Input.pressed);
			Input.pressed.Clear();

			RunStarts();

			Time.deltaTime = Time.fixedDeltaTime; // as seen from FixedUpdate
			while (fixedTime + Time.fixedDeltaTime <= time + 1e-5)
			{
				fixedTime += Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in live.ToArray()) if (mb.live && mb.started) Call(mb, "FixedUpdate");
			}
			Time.deltaTime = dt;

			foreach (MonoBehaviour mb in live.ToArray()) if (mb.live && mb.started) Call(mb, "Update");

			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.Ready()) Step(c);

			foreach (PendingInvoke inv in invokes.ToArray())
			{
				if (inv.due > time + 1e-5 || !invokes.Contains(inv)) continue;
				invokes.Remove(inv);
				if (inv.target) Send(inv.target, inv.method, null);
			}

			foreach (MonoBehaviour mb in live.ToArray()) if (mb.live && mb.started) Call(mb, "LateUpdate");

			Camera cam = Camera.main;
			if (cam != null) cam.Render();

			foreach (var d in doomed.ToArray())
				if (d.due <= time + 1e-5) { doomed.Remove(d); DestroyNow(d.obj); }
		}

		static void RunStarts()
		{
			bool again = true;
			while (again)
			{
				again = false;
				foreach (MonoBehaviour mb in live.ToArray())
				{
					if (!mb.live || mb.started) continue;
					mb.started = again = true;
					Call(mb, "Start");
				}
			}
		}

		// Destroys every scene object and clears all pending work; tests call it between tests.
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear();
			live.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			Input.pressed.Clear();
			Input.down.Clear();
			Input.mousePosition = Vector3.zero;
			time = fixedTime = 0;
			frame = 0;
			Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
		}

		// ---- Messages ----

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// The most-derived method of that name taking argCount parameters, public or not.
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			if (methods.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
			methods[(type, name, argCount)] = found;
			return found;
		}

		static object Invoke(Component target, MethodInfo m, object[] args)
		{
			// An exception thrown by a script propagates out of Frame and ends that frame; Unity
			// logs it and goes on with the other scripts.
			object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
			return result;
		}

		internal static bool Call(Component target, string message)
		{
			MethodInfo m = FindMethod(target.GetType(), message, 0);
			if (m == null) return false;
			Invoke(target, m, null);
			return true;
		}

		// SendMessage and Invoke: a one-parameter method that fits the value, else a parameterless one.
		internal static bool Send(Component target, string message, object value)
		{
			MethodInfo one = FindMethod(target.GetType(), message, 1), none = FindMethod(target.GetType(), message, 0);
			Type p = one?.GetParameters()[0].ParameterType;
			if (one != null && (value != null ? p.IsInstanceOfType(value) : none == null && !p.IsValueType))
				Invoke(target, one, new[] { value });
			else if (none != null) Invoke(target, none, null);
			else return false;
			return true;
		}

		// ---- Lifecycle ----

		internal static void Attach(GameObject go, Component c)
		{
			c.owner = go;
			go.components.Add(c);
		}

		// Brings the scripts of go's hierarchy (or only one component) in line with its active state:
		// Awake once, OnEnable/OnDisable on changes, coroutines stop when the object goes inactive.
		internal static void Refresh(GameObject go, Component only = null)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (only != null && c != only) continue;
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				bool active = go.activeInHierarchy;
				if (active && !mb.awoken)
				{
					mb.awoken = true;
					Call(mb, "Awake");
					active = go.activeInHierarchy;
				}
				bool want = active && mb.enabled;
				if (want && !mb.live)
				{
					mb.live = true;
					live.Add(mb);
					Call(mb, "OnEnable");
				}
				else if (!want && mb.live)
				{
					mb.live = false;
					live.Remove(mb);
					Call(mb, "OnDisable");
				}
				if (!go.activeInHierarchy) StopCoroutines(mb, r => true);
			}
			if (only == null)
				foreach (Transform child in go.transform.children.ToArray())
					if (child.owner.transform.parentT == go.transform) Refresh(child.owner);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj) doomed.Add((obj, time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				go.building = true; // inactive from now on
				Refresh(go);
				DestroyTree(go);
				if (go.transform.parentT != null) RemoveRef(go.transform.parentT.children, go.transform);
				RemoveRef(roots, go);
			}
			else if (obj is Component c)
			{
				// Destroying a Transform destroys its whole GameObject here; Unity refuses and
				// logs an error instead.
				if (c is Transform) { DestroyNow(c.owner); return; }
				RemoveComponent(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.owner);
			foreach (Component c in go.components.ToArray()) if (!(c is Transform)) RemoveComponent(c);
			go.transform.destroyed = true;
			go.destroyed = true;
		}

		static void RemoveComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.live)
				{
					mb.live = false;
					live.Remove(mb);
					Call(mb, "OnDisable");
				}
				StopCoroutines(mb, r => true);
				invokes.RemoveAll(i => i.target == mb);
				if (mb.awoken) { mb.awoken = false; Call(mb, "OnDestroy"); }
			}
			c.destroyed = true;
			RemoveRef(c.owner.components, c);
		}

		// Destroyed objects all equal null, so lists drop them by reference.
		static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		// Scene objects of type T in hierarchy order (GameObjects or components).
		internal static IEnumerable<T> SceneObjects<T>(bool includeInactive) where T : Object
		{
			var stack = new Stack<Transform>();
			for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				GameObject go = t.owner;
				if (go.destroyed) continue;
				if (includeInactive || go.activeInHierarchy)
				{
					if (go is T g) yield return g;
					foreach (Component c in go.components.ToArray())
						if (c is T tc && !c.destroyed) yield return tc;
				}
				for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		// Runs the coroutine up to its next yield, then records what it waits for.
		static void Step(Coroutine c)
		{
			c.waitFor = null;
			bool more = c.routine.MoveNext();
			if (c.done) return; // stopped from inside
			if (!more) { Finish(c); return; }
			object y = c.routine.Current;
			c.readyFrame = frame + 1;
			c.resumeAt = 0;
			if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
			else if (y is Coroutine child) c.waitFor = child;
			else if (y is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == owner && which(c)) Finish(c);
		}

		// ---- Cloning ----

		internal static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? place)
		{
			if (original is GameObject || original is Component)
			{
				GameObject src = original is Component oc ? oc.owner : (GameObject)original;
				var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				GameObject copy = CloneTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (var pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component sc && !(sc is Transform))
						CopyFields(sc, pair.Value, sc.GetType(), map);
				if (parent != null) copy.transform.SetParent(parent, false);
				if (place.HasValue) { copy.transform.position = place.Value.pos; copy.transform.rotation = place.Value.rot; }
				copy.building = false;
				Refresh(copy);
				return (Object)map[original];
			}
			var asset = (Object)MemberwiseCopy(original);
			asset.name = original.name + "(Clone)";
			return asset;
		}

		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object MemberwiseCopy(object o) => memberwise.Invoke(o, null);

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false, true) { tag = src.tag, activeSelfFlag = src.activeSelfFlag };
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Component sc in src.components)
			{
				if (sc is Transform || sc.destroyed) continue;
				var c = (Component)Activator.CreateInstance(sc.GetType(), true);
				Attach(go, c);
				if (sc is Behaviour sb) ((Behaviour)c).enabled = sb.enabled;
				map[sc] = c;
			}
			foreach (Transform child in st.children)
			{
				GameObject cc = CloneTree(child.owner, map);
				cc.building = false;
				roots.Remove(cc);
				cc.transform.parentT = t;
				t.children.Add(cc.transform);
			}
			return go;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			// Copies every field not marked [NonSerialized], private ones included; Unity's
			// Instantiate copies only serialized fields, so private state carries into a clone
			// here but not in Unity.
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type type = v.GetType();
			if (map.TryGetValue(v, out object done)) return done;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				map[v] = copy;
				if (!type.GetElementType().IsPrimitive)
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				map[v] = list;
				foreach (object item in (IList)v) list.Add(CopyValue(item, map));
				return list;
			}
			// [Serializable] classes and structs of the game or NGUI are deep-copied.
			if ((type.Attributes & TypeAttributes.Serializable) != 0 && !type.IsPrimitive && !type.IsEnum && !(v is Delegate)
				&& type.Assembly != typeof(object).Assembly && type.Namespace != "UnityEngine")
			{
				object copy = MemberwiseCopy(v);
				if (!type.IsValueType) map[v] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(copy, f.IsNotSerialized ? (f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null) : CopyValue(f.GetValue(v), map));
				return copy;
			}
			// Anything else, such as a Dictionary or a delegate, is shared by reference with the
			// original; Unity does not serialize such fields, so its clones don't share them.
			return v;
		}
	}

	public static class Time
	{
		public static float time => (float)Host.time;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Coroutine waitFor;
		internal double resumeAt;
		internal int readyFrame;
		internal bool done;

		internal bool Ready() => Host.frame >= readyFrame && Host.time + 1e-5 >= resumeAt && (waitFor == null || waitFor.done);
	}
}
