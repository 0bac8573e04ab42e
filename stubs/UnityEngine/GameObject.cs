// Stand-in for the Unity engine runtime: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, kept, active = true;
		readonly Transform _transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.assetMode > 0;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			Engine.gameObjects.Add(this);
		}

		public string tag { get; set; } = "Untagged";
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !isAsset && chainActive; } }

		internal bool chainActive
		{
			get
			{
				for (Transform t = _transform; !(t is null); t = t.parentRaw)
					if (!t.go.active) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			active = value;
			if (value) Engine.Awaken(this);
		}

		public T AddComponent<T>() where T : Component { return (T)Engine.AddComponent(this, typeof(T)); }

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T found) return found;
			return null;
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in _transform.children)
			{
				if (!child.go.active) continue;
				found = child.go.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Engine.Deliver(this, methodName, value, options, false);
		}

		/// <summary>
		/// Only the whole name is matched here; Unity also reads a name containing '/' as a path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in Engine.gameObjects)
				if (g.alive && g.activeInHierarchy && g.name == name) return g;
			return null;
		}
	}
}
