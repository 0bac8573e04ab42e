// Stand-in for the Unity engine runtime: Object, the base of everything the engine owns.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;
		internal readonly int generation = Engine.generation;

		/// <summary>
		/// Reading the name of a destroyed object still gives the stored name in this stub, unlike
		/// Unity, which throws.
		/// </summary>
		public virtual string name { get { return _name; } set { _name = value; } }

		internal bool alive { get { return !destroyed && generation == Engine.generation; } }

		internal static bool Dead(Object o) { return o is null || !o.alive; }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = Dead(a), bn = Dead(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object exists) { return !Dead(exists); }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original); }

		public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.go;
			if (!Dead(g)) g.transform.root.go.kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in Engine.gameObjects)
			{
				if (!g.alive || g.isAsset || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) return g;
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject g in Engine.gameObjects)
			{
				if (!g.alive) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			foreach (Object a in Engine.assets.Values)
				if (!(a is GameObject) && a.alive && type.IsInstanceOfType(a) && !found.Contains(a)) found.Add(a);
			return found.ToArray();
		}
	}
}
