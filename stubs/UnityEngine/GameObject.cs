// Stand-in for UnityEngine.GameObject (Unity engine): components, active state with the life cycle, Find, tag, layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool inScene;
		[NonSerialized] internal bool dontDestroyOnLoad;
		bool m_Active = true;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			m_Transform = new Transform();
			Attach(m_Transform);
			if (inScene) Engine.Register(this);
		}

		/// <summary>
		/// Any string can be stored as the tag here, while Unity throws when a tag that is not
		/// defined in the project is set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get { return m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == m_Active) return;
			bool wasActive = activeInHierarchy;
			m_Active = value;
			if (inScene && wasActive != activeInHierarchy) Engine.ActiveChanged(this, !wasActive);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			components.Add(c);
		}

		internal void ReplaceTransform(Transform t)
		{
			Transform old = m_Transform;
			t.CopyTree(old);
			components[components.IndexOf(old)] = t;
			t.m_GameObject = this;
			m_Transform = t;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return null;
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				Transform t = (Transform)Activator.CreateInstance(componentType, true);
				ReplaceTransform(t);
				return t;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (inScene) Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children.ToList())
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == rootName))
				{
					Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}
}
