using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using TaldaRio.UI.UITypes;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Base of every scene, popup and widget: life cycle hooks, child lookups, popups and messages.
	/// </summary>
	public class Node : MonoBehaviour, IUpdateHandler
	{
		/// <summary>
		/// Popups opened without a parent go under this scene. When it is null, they go to the
		/// scene root.
		/// </summary>
		public static Scene CurrentScene { get; protected set; }

		// Containers that take input, the topmost last
		public static List<WidgetContainer> openWidgetContainers = new List<WidgetContainer>();

		public static event Action<Popup, bool> OnPopupVisibilityChanged;

		protected GameClient gameClient
		{
			get { return GameClient.Instance; }
		}

		// The sorting order the node's renderers start from
		protected int defaultZ;

		// Names this node listens to on the game client, until it is disabled or destroyed
		private readonly List<string> serverSubscriptions = new List<string>();

		#region LIFE CYCLE

		// Raised once OnAwake has run
		public event Action OnPostAwake;

		void Awake()
		{
			// The subclass's OnAwake runs first, so OnPostAwake listeners see the nodes it looked
			// up.
			OnAwake();
			if (OnPostAwake != null)
			{
				OnPostAwake();
			}
		}

		void Start()
		{
			OnStart();
		}

		// The delegates are registered at the node's first frame (after its popup's init and the start of the widgets
		// made there) and again on each later enable
		private bool running;

		void Update()
		{
			// Every node's Update calls this, but it does its work only once a frame.
			WidgetContainer.ProcessInput();
			if (!running)
			{
				running = true;
				RegisterDelegates();
			}
			OnUpdate();
		}

		void OnEnable()
		{
			// Runs on every enable, because OnDisable drops all server subscriptions.
			RegisterServerCommands();
			if (running)
			{
				RegisterDelegates();
			}
		}

		void OnDisable()
		{
			// Disabling drops both delegates and server listeners; the next enable restores them.
			UnregisterDelegates();
			UnsubscribeFromServer();
		}

		void OnDestroy()
		{
			// The list is empty after a first unsubscribe, so a second call does nothing. This
			// call still covers a node destroyed while inactive.
			UnsubscribeFromServer();
			OnDie();
		}

		// Unity's messages when a renderer of the object comes into or goes out of view
		void OnBecameVisible()
		{
			OnVisibilityChanged(true);
		}

		void OnBecameInvisible()
		{
			OnVisibilityChanged(false);
		}

		protected virtual void OnAwake()
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual void OnDie()
		{
		}

		protected virtual void OnVisibilityChanged(bool visible)
		{
		}

		protected virtual void RegisterServerCommands()
		{
		}

		protected virtual void RegisterDelegates()
		{
		}

		protected virtual void UnregisterDelegates()
		{
		}

		#endregion

		#region SERVER COMMANDS

		protected void SubscribeToServerEvent(string name, Action<ServerCommand> handler)
		{
			gameClient.RegisterServerListener(this, name, handler);
			// Each name is recorded only once, so UnsubscribeFromServer unregisters it once
			// however often it was subscribed.
			if (!serverSubscriptions.Contains(name))
				serverSubscriptions.Add(name);
		}

		protected void SubscribeToServerExtension(string cmd, Action<ISFSObject> handler)
		{
			// The handler gets the event's "params" entry cast to ISFSObject.
			SubscribeToServerEvent(cmd, command => handler((ISFSObject)command.SmartFoxEvent.Params["params"]));
		}

		private void UnsubscribeFromServer()
		{
			GameClient client = gameClient;
			// The client may already be gone; the list is cleared either way.
			if (client != null)
			{
				foreach (string name in serverSubscriptions)
					client.UnregisterServerListener(this, name);
			}
			serverSubscriptions.Clear();
		}

		#endregion

		#region UPDATE CALLBACKS

		public bool CanUpdate()
		{
			// A node updates through this interface only while active and enabled. HandleUpdate
			// runs the same OnUpdate as Unity's Update.
			return isActiveAndEnabled;
		}

		public int GetUpdateOrder()
		{
			return 0;
		}

		public void HandleUpdate()
		{
			OnUpdate();
		}

		public void HandleLateUpdate()
		{
		}

		#endregion

		#region CHILDREN

		// A name with "/" is a path from this node, a plain name is looked up at any depth, the nearest first
		public Transform GetChildTransform(string name)
		{
			// A path goes through Transform.Find, which is relative to this node and gives null
			// when the path does not match.
			if (name.Contains("/"))
			{
				return transform.Find(name);
			}
			// Breadth-first, so a shallower child of that name wins over a deeper one, and the
			// first sibling wins among equals. The node itself is never matched; inactive children
			// are searched.
			Queue<Transform> pending = new Queue<Transform>();
			pending.Enqueue(transform);
			while (pending.Count > 0)
			{
				Transform parent = pending.Dequeue();
				for (int i = 0; i < parent.childCount; i++)
				{
					Transform child = parent.GetChild(i);
					if (child.name == name)
					{
						return child;
					}
					pending.Enqueue(child);
				}
			}
			return null;
		}

		public GameObject GetChildGameObject(string name)
		{
			Transform child = GetChildTransform(name);
			return child == null ? null : child.gameObject;
		}

		public T GetChildWidget<T>(string name)
		{
			Transform child = GetChildTransform(name);
			// Null when no child has that name or the child lacks a T component.
			return child == null ? default(T) : GetWidget<T>(child);
		}

		// Shows the image at url on the target (a RemoteSprite of its own); onLoadFinished gets the target
		public void DownloadImage(string url, GameObject target, DownloadController.CacheType cacheType, object cacheValue = null, Vector2 size = default(Vector2), Action<bool, GameObject> onLoadFinished = null)
		{
			RemoteSprite remote = target.GetComponent<RemoteSprite>() ?? target.AddComponent<RemoteSprite>();
			remote.Download(url, cacheType, cacheValue, delegate(bool success)
			{
				if (onLoadFinished != null)
				{
					onLoadFinished(success, target);
				}
			});
		}

		public tk2dTextMesh GetChildLabel(string name)
		{
			return GetChildWidget<tk2dTextMesh>(name);
		}

		public tk2dSprite GetChildSprite(string name)
		{
			return GetChildWidget<tk2dSprite>(name);
		}

		public Button GetChildButton(string name)
		{
			return GetChildWidget<Button>(name);
		}

		public Label GetChildPsLabel(string name)
		{
			return GetChildWidget<Label>(name);
		}

		public CheckBox GetChildCheckBox(string name)
		{
			return GetChildWidget<CheckBox>(name);
		}

		// A copy of the prefab under the parent (this node when none is given)
		public GameObject InstantiateObject(GameObject prefab, Transform parent = null)
		{
			// With no parent given, the copy goes under this node.
			return Instantiate(prefab, parent == null ? transform : parent);
		}

		public Avatar GetChildAvatar(string name)
		{
			return GetChildWidget<Avatar>(name);
		}

		public Button GetButton(string name)
		{
			return GetChildButton(name);
		}

		// Brings the renderers under the node, also those added after it started, up to the node's order (defaultZ)
		public void UpdateSortingOrder()
		{
			foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
			{
				// Orders are only raised. With defaultZ 10, a renderer at 5 becomes 10 and one at
				// 15 stays 15. Inactive renderers are included.
				renderer.sortingOrder = Math.Max(renderer.sortingOrder, defaultZ);
			}
		}

		public List<T> GetAllChildrenWidget<T>(GameObject parent)
		{
			List<T> widgets = new List<T>();
			AddChildrenWidgets(parent.transform, widgets);
			return widgets;
		}

		private static void AddChildrenWidgets<T>(Transform parent, List<T> widgets)
		{
			// Depth-first in hierarchy order. It also walks the children of the widgets it finds;
			// parent itself is left out.
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				T widget = GetWidget<T>(child);
				if (widget != null)
				{
					widgets.Add(widget);
				}
				AddChildrenWidgets(child, widgets);
			}
		}

		private static T GetWidget<T>(Transform target)
		{
			Component component = target.GetComponent(typeof(T));
			// The cast goes through object because T is not constrained to Component.
			return component == null ? default(T) : (T)(object)component;
		}

		#endregion

		#region ACTIONS

		// Runs the action on this node's transform (onFinish once it ends); false when the node is not active
		public bool RunAction(NodeAction action, Action<NodeAction> onFinish = null)
		{
			if (!isActiveAndEnabled)
			{
				return false;
			}
			if (onFinish != null)
			{
				action.OnFinish(onFinish);
			}
			// The current stop count goes with the run, so a later StopAllActions ends it.
			StartCoroutine(RunUntilStopped(action.Play(transform), actionsStopped));
			return true;
		}

		// How many times the node's actions were stopped; an action started before a stop ends there
		private int actionsStopped;

		public void StopAllActions()
		{
			// A counter, not StopAllCoroutines: only action runs end, and each ends at its next
			// step. The node's other coroutines go on.
			actionsStopped++;
		}

		private IEnumerator RunUntilStopped(IEnumerator run, int stops)
		{
			// The count is checked before every step, so a stop made during a yield ends the run
			// without another step.
			while (stops == actionsStopped && run.MoveNext())
			{
				yield return run.Current;
			}
		}

		#endregion

		#region POPUPS

		public T OpenPopup<T>(Action<T> init = null, Transform parent = null, string tag = null) where T : Popup
		{
			return Popup.Open(init, parent, tag);
		}

		// The popup's view from prefabFolder instead of Popups
		public T OpenPopup<T>(string prefabFolder, Action<T> init) where T : Popup
		{
			return Popup.Open(init, null, null, prefabFolder);
		}

		public T OpenPopupUnique<T>(Action<T> init = null, Transform parent = null, string tag = null) where T : Popup
		{
			T open = Popup.Find<T>(tag);
			// An open popup is returned as it is; init is not run on it.
			return open != null ? open : Popup.Open(init, parent, tag);
		}

		public void ClosePopup<T>() where T : Popup
		{
			// A null tag closes every open T, whatever its tag.
			Popup.CloseAll<T>(null);
		}

		public void ClosePopup<T>(string tag) where T : Popup
		{
			Popup.CloseAll<T>(tag);
		}

		public T FindPopup<T>() where T : Popup
		{
			return Popup.Find<T>(null);
		}

		public bool IsPopupOpen<T>() where T : Popup
		{
			return Popup.Find<T>(null) != null;
		}

		protected static void NotifyPopupVisibility(Popup popup, bool visible)
		{
			if (OnPopupVisibilityChanged != null)
			{
				OnPopupVisibilityChanged(popup, visible);
			}
		}

		#endregion

		#region MESSAGES

		public void ShowErrorMessage(string text, PopupError.FeedbackType type, bool isLocaleKey = true, Action<Popup> onClose = null)
		{
			OpenPopup<PopupError>(delegate(PopupError p)
			{
				// The text is a locale key unless isLocaleKey is false.
				p.SetText(isLocaleKey ? Locales.Instance.Get(text) : text);
				p.SetFeedback(type);
				// A null onClose adds nothing.
				p.OnPreDestroy += onClose;
			});
		}

		// A message in the system popup; onAccept gets (accepted, remember)
		public void ShowMessage(string text, string title, Action<bool, bool> onAccept, ShaderPreset buttonPreset, bool hasButton, string tag, bool autoClose)
		{
			OpenPopup<PopupSystem>(p => p.Init(text, -1, title, false, onAccept, hasButton, buttonPreset, autoClose), null, tag);
		}

		public void ShowMessage(string text)
		{
			OpenPopup<PopupSystem>(p => p.Init(text));
		}

		// A message in the system popup with the "don't show it again" check box
		public void ShowMessageRemember(string text, string title, Action<bool, bool> onAccept, string tag)
		{
			OpenPopup<PopupSystem>(p => p.Init(text, -1, title, true, onAccept), null, tag);
		}

		// Runs the action once the player accepts the message, or at once if the player asked not to be asked again
		public void CheckReminderAndRun(string text, string prefKey, Action action, string title, string tag)
		{
			// A stored 1 means the player asked not to be asked again. Any other value, or none,
			// shows the message.
			if (PlayerPrefs.GetInt(prefKey, 0) == 1)
			{
				action();
				return;
			}
			ShowMessageRemember(text, title, delegate(bool accept, bool remember)
			{
				// Declining runs nothing and stores nothing, so the question comes back next time.
				if (!accept)
				{
					return;
				}
				if (remember)
				{
					// Stored only when the player accepts with remember checked.
					PlayerPrefs.SetInt(prefKey, 1);
				}
				action();
			}, tag);
		}

		#endregion
	}
}
