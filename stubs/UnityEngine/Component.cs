// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine): the owner GameObject, lookups, enabled.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }
		/// <summary>
		/// Unlike Unity, where a component always belongs to a GameObject, one without a GameObject
		/// here keeps a name of its own.
		/// </summary>
		public override string name
		{
			get { return m_GameObject == null ? base.name : m_GameObject.name; }
			set { if (m_GameObject == null) base.name = value; else m_GameObject.name = value; }
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled) return;
				m_Enabled = value;
				if (gameObject != null && gameObject.inScene && gameObject.activeInHierarchy) Engine.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
	}
}
