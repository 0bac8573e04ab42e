// Stand-in for the Unity engine runtime: the frame loop, scenes, assets, messages and Instantiate/Destroy (Engine is the control API of the player and the tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AsyncOperation
	{
		internal string scene;
		internal bool sync;
		internal int frame;

		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }

		internal bool ready { get { return sync || (allowSceneActivation && progress >= 0.9f); } }
	}

	public static class Engine
	{
		sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int frame;
		}

		sealed class Handlers
		{
			public MethodInfo none, one;
		}

		const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static int generation, frame, assetMode, deferAwake;
		internal static bool loading;
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), Handlers> handlers = new Dictionary<(Type, string), Handlers>();
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		static string scene;

		public static IEnumerable<GameObject> Objects
		{
			get { return gameObjects.Where(g => g.alive && !g.isAsset).ToList(); }
		}

		public static string Scene { get { return scene; } }

		public static void Reset()
		{
			generation++;
			frame = assetMode = deferAwake = 0;
			loading = false;
			gameObjects.Clear();
			behaviours.Clear();
			assets.Clear();
			loads.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			destroys.Clear();
			routines.Clear();
			scene = null;
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Screen.Reset();
			PlayerPrefs.Drop();
			AudioListener.volume = 1f;
		}

		public static void AddScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		public static GameObject AddPrefab(string path, Func<GameObject> build)
		{
			GameObject root;
			assetMode++;
			try { root = build(); }
			finally { assetMode--; }
			AddAsset(path, root);
			return root;
		}

		public static void AddAsset(string path, Object asset)
		{
			if (asset is GameObject g) MakeAsset(g);
			assets[path] = asset;
		}

		static void MakeAsset(GameObject g)
		{
			g.isAsset = true;
			foreach (Transform child in g.transform.children) MakeAsset(child.go);
		}

		public static void Frame(float dt)
		{
			frame++;
			Time.Advance(dt);
			Input.Advance();
			// An asynchronous load here reaches progress 0.9 exactly one frame after it was
			// queued, then completes once activation is allowed; in Unity that time depends on the
			// actual loading work.
			foreach (AsyncOperation op in loads)
				if (!op.sync && op.frame < frame && op.progress < 0.9f) op.progress = 0.9f;

			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awakened && !b.started && Runs(b))
				{
					b.started = true;
					Call(b, "Start", null, out _);
				}
			}

			foreach (MonoBehaviour b in behaviours.Where(x => x.started).ToArray())
				if (Runs(b)) Call(b, "Update", null, out _);

			foreach (Routine r in routines.ToArray())
			{
				if (r.frame == frame) continue;
				// Whatever a coroutine yields, it resumes on the next frame here, so
				// WaitForSeconds, a nested IEnumerator or any other yield instruction is not
				// honoured as Unity honours it.
				if (!r.owner.alive || !r.owner.go.activeInHierarchy || !r.steps.MoveNext()) routines.Remove(r);
			}

			foreach (MonoBehaviour b in behaviours.Where(x => x.started).ToArray())
				if (Runs(b)) Call(b, "LateUpdate", null, out _);

			double now = Time.now;
			while (true)
			{
				var due = destroys.Where(d => d.Value <= now).ToList();
				if (due.Count == 0) break;
				destroys.RemoveAll(d => d.Value <= now);
				foreach (var d in due) DestroyNow(d.Key);
			}

			if (loads.Count > 0 && loads[0].ready)
			{
				AsyncOperation op = loads[0];
				loads.RemoveAt(0);
				Load(op);
			}

			gameObjects.RemoveAll(g => !g.alive);
			behaviours.RemoveAll(b => !b.alive);
		}

		public static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.alive && b.awakened && !b.go.isAsset) Call(b, message, arg, out _);
		}

		static bool Runs(MonoBehaviour b)
		{
			return b.alive && b.enabled && b.go.activeInHierarchy;
		}

		// Scenes

		internal static AsyncOperation QueueLoad(string name, bool sync)
		{
			// An unknown scene name throws here, whereas Unity logs an error and loads nothing.
			if (name == null || !scenes.ContainsKey(name))
				throw new InvalidOperationException("Level '" + name + "' cannot be loaded: no scene of that name was registered with Engine.AddScene");
			var op = new AsyncOperation { scene = name, sync = sync, frame = frame };
			loads.Add(op);
			return op;
		}

		static void Load(AsyncOperation op)
		{
			loading = true;
			try
			{
				foreach (GameObject g in gameObjects.ToArray())
					if (g.alive && !g.isAsset && g.transform.parentRaw is null && !g.kept) DestroyNow(g);
				scene = op.scene;
				deferAwake++;
				try { scenes[op.scene](); }
				finally { deferAwake--; }
				foreach (GameObject g in gameObjects.ToArray())
					if (g.alive && g.activeInHierarchy)
						foreach (Component c in g.components.ToArray())
							if (c is MonoBehaviour b) Wake(b);
				int index = sceneOrder.IndexOf(op.scene);
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (b.alive && b.awakened && !b.go.isAsset) Call(b, "OnLevelWasLoaded", index, out _);
				op.progress = 1f;
				op.isDone = true;
			}
			finally { loading = false; }
		}

		// Objects

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (need.type != null && !go.components.Any(c => need.type.IsInstanceOfType(c))) AddComponent(go, need.type);
			var added = (Component)Activator.CreateInstance(type, true);
			Attach(go, added);
			if (added is MonoBehaviour b && deferAwake == 0 && go.activeInHierarchy) Wake(b);
			return added;
		}

		static void Attach(GameObject go, Component c)
		{
			c.go = go;
			go.components.Add(c);
			if (c is MonoBehaviour b && !go.isAsset) behaviours.Add(b);
		}

		/// <summary>
		/// Only Awake is sent here. Unity also calls OnEnable right after Awake for an enabled
		/// behaviour, and OnDisable when it is deactivated or destroyed; this engine sends neither
		/// on its own.
		/// </summary>
		static void Wake(MonoBehaviour b)
		{
			if (b.awakened || !b.alive) return;
			b.awakened = true;
			Call(b, "Awake", null, out _);
		}

		internal static void Awaken(GameObject g)
		{
			if (deferAwake > 0 || Object.Dead(g) || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour b && g.activeInHierarchy) Wake(b);
			foreach (Transform child in g.transform.children.ToArray()) Awaken(child.go);
		}

		internal static Object Instantiate(Object original)
		{
			if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.go;
			if (source is null)
			{
				Object copy = original.ShallowCopy();
				copy.destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = Copy(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			root.transform.local = source.transform.position;
			foreach (var p in pairs)
				foreach (FieldInfo f in Serialized(p.Key.GetType()))
					f.SetValue(p.Value, Remap(f.GetValue(p.Key), map));
			Awaken(root);
			return map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var g = new GameObject(source.name) { tag = source.tag, active = source.active };
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.local = source.transform.local;
			g.transform.scale = source.transform.scale;
			if (!(parent is null))
			{
				g.transform.parentRaw = parent;
				parent.children.Add(g.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				var made = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(g, made);
				map[c] = made;
				pairs.Add(new KeyValuePair<Component, Component>(c, made));
			}
			foreach (Transform child in source.transform.children) Copy(child.go, g.transform, map, pairs);
			return g;
		}

		static FieldInfo[] Serialized(Type type)
		{
			if (serialized.TryGetValue(type, out FieldInfo[] fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type k = type; k != null && k != typeof(Object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Declared))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType))
						list.Add(f);
			return serialized[type] = list.ToArray();
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is Array a && a.Rank == 1)
			{
				Array made = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) made.SetValue(Remap(a.GetValue(i), map), i);
				return made;
			}
			if (value is IList l && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var made = (IList)Activator.CreateInstance(value.GetType());
				foreach (object e in l) made.Add(Remap(e, map));
				return made;
			}
			// Any other reference in a copied field, such as an instance of a plain class, is
			// shared with the original here. Unity's Instantiate goes through serialization
			// instead, so the clone gets its own copy of a serializable class and a default for
			// fields it cannot serialize.
			return value;
		}

		internal static void Destroy(Object obj, float t)
		{
			if (Object.Dead(obj)) return;
			destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + Math.Max(0f, t)));
		}

		static void DestroyNow(Object obj)
		{
			// Destroying a Transform is silently ignored here; Unity refuses it too, but logs an
			// error.
			if (Object.Dead(obj) || obj is Transform) return;
			if (obj is GameObject g)
			{
				var all = new List<GameObject>();
				Collect(g, all);
				foreach (GameObject x in all)
					foreach (Component c in x.components.ToArray())
						if (c is MonoBehaviour b && b.awakened && b.alive) Call(b, "OnDestroy", null, out _);
				if (!(g.transform.parentRaw is null)) g.transform.parentRaw.children.Remove(g.transform);
				foreach (GameObject x in all)
				{
					x.destroyed = true;
					foreach (Component c in x.components) c.destroyed = true;
				}
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b && b.awakened) Call(b, "OnDestroy", null, out _);
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void Collect(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform child in g.transform.children) Collect(child.go, all);
		}

		// Messages and coroutines

		static Handlers Lookup(Type type, string name)
		{
			if (handlers.TryGetValue((type, name), out Handlers h)) return h;
			h = new Handlers();
			for (Type k = type; k != null && k != typeof(Component); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && h.none == null) h.none = m;
					else if (n == 1 && h.one == null) h.one = m;
				}
			return handlers[(type, name)] = h;
		}

		internal static bool Call(MonoBehaviour target, string name, object arg, out object result)
		{
			Handlers h = Lookup(target.GetType(), name);
			MethodInfo m = arg != null && h.one != null ? h.one : h.none ?? h.one;
			result = null;
			if (m == null) return false;
			object[] args = null;
			if (m == h.one)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new[] { arg == null && p.IsValueType ? Activator.CreateInstance(p) : arg };
			}
			result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			return true;
		}

		internal static void Deliver(GameObject go, string name, object arg, SendMessageOptions options, bool upwards)
		{
			bool received = false;
			for (GameObject g = go; !(g is null); g = upwards ? g.transform.parentRaw?.go : null)
			{
				if (!g.alive || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour b && b.alive && Call(b, name, arg, out _)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Console.Error.WriteLine("SendMessage " + name + " has no receiver!");
		}

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator steps)
		{
			var r = new Routine { owner = owner, steps = steps, frame = frame };
			if (steps.MoveNext()) routines.Add(r);
		}
	}
}
