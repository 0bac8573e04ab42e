// Stand-in for the Unity engine runtime: Component, Behaviour, MonoBehaviour, Transform and the built-in components and assets.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return go.GetComponentInChildren<T>(); }

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Engine.Deliver(go, methodName, value, options, true);
		}
	}

	public class Behaviour : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened, started;

		/// <summary>
		/// Only the string overload exists here, and it returns nothing; Unity also accepts an
		/// IEnumerator and returns a Coroutine.
		/// </summary>
		public void StartCoroutine(string methodName, object value = null)
		{
			if (Engine.Call(this, methodName, value, out object result) && result is IEnumerator routine)
				Engine.StartRoutine(this, routine);
		}
	}

	public class Transform : Component
	{
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 local;
		internal Vector3 scale = Vector3.one;

		public Vector3 localPosition { get { return local; } set { local = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }

		public Vector3 lossyScale
		{
			get { return parentRaw is null ? scale : Vector3.Scale(parentRaw.lossyScale, scale); }
		}

		public Vector3 position
		{
			get { return parentRaw is null ? local : parentRaw.TransformPoint(local); }
			set { local = parentRaw is null ? value : Divide(value - parentRaw.position, parentRaw.lossyScale); }
		}

		public Transform parent
		{
			get { return parentRaw; }
			set
			{
				Transform p = Dead(value) ? null : value;
				if (ReferenceEquals(p, parentRaw)) return;
				for (Transform t = p; !(t is null); t = t.parentRaw)
					if (ReferenceEquals(t, this)) throw new InvalidOperationException("Transform.parent: " + name + " cannot become a child of its own child");
				Vector3 world = position, worldScale = lossyScale;
				if (!(parentRaw is null)) parentRaw.children.Remove(this);
				parentRaw = p;
				if (!(p is null)) p.children.Add(this);
				scale = p is null ? worldScale : Divide(worldScale, p.lossyScale);
				position = world;
				Engine.Awaken(go);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!(t.parentRaw is null)) t = t.parentRaw;
				return t;
			}
		}

		/// <summary>
		/// Rotation is not modelled: a point is only scaled and offset, whereas Unity's
		/// TransformPoint also applies rotation. World positions here match Unity only while every
		/// rotation along the chain is identity.
		/// </summary>
		public Vector3 TransformPoint(Vector3 position)
		{
			return this.position + Vector3.Scale(lossyScale, position);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Engine.gameObjects)
				{
					if (!g.alive || g.tag != "MainCamera" || !g.activeInHierarchy) continue;
					Camera c = g.GetComponent<Camera>();
					if (!(c is null) && c.enabled) return c;
				}
				return null;
			}
		}
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class BoxCollider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Unity's AudioClip has no public constructor, and clips there are loaded or made with
		/// AudioClip.Create.
		/// </summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; }
	}

	public class AudioSource : Behaviour
	{
		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public float pitch { get; set; } = 1f;
		[field: SerializeField] public float pan { get; set; }
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public bool ignoreListenerVolume { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play and Stop only flip the flag: no sound plays, time stays put, and isPlaying stays
		/// true past the end of a non-looping clip, where Unity turns it false.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
