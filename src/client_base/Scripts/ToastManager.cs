using System.Collections;
using System.Collections.Generic;
using TaldaRio;
using UnityEngine;

// Shows the toasts over the current scene, the newest on top; each goes after its data's Delay, or when a tap dismisses it.
public class ToastManager : PersistentSingleton<ToastManager>
{
	private const string ToastView = "Widgets/WidgetToast";

	// How many sorting orders each toast lies above the one before it
	private const int SortingStep = 10;

	private readonly List<WidgetToast> toasts = new List<WidgetToast>();

	public static void FireInfoToast(string title, string message)
	{
		Instance.Show(new MessageToastData(MessageToastData.MessageType.Info, title, message));
	}

	public WidgetToast Show<T>(T data) where T : WidgetToastData
	{
		GameObject view = Instantiate(Resources.Load<GameObject>(ToastView));
		view.transform.parent = Node.CurrentScene.transform;
		WidgetToast toast = view.GetComponent<WidgetToast>();
		toast.InitData(this, data);
		toast.OnManualDismiss += Dismiss;
		toasts.Add(toast);
		Restack();
		StartCoroutine(DismissLater(toast, data.Delay));
		return toast;
	}

	private IEnumerator DismissLater(WidgetToast toast, float delay)
	{
		yield return new WaitForSeconds(delay);
		Dismiss(toast);
	}

	private void Dismiss(WidgetToast toast)
	{
		// Remove fails for a toast already dismissed, so a tap and the timer never destroy or
		// restack it twice.
		if (toasts.Remove(toast))
		{
			if (toast)
			{
				Destroy(toast.gameObject);
			}
			Restack();
		}
	}

	// The newest toast is the last one, the one a tap dismisses
	private void Restack()
	{
		// Toasts destroyed elsewhere, such as with their scene, compare equal to null in Unity and
		// are dropped here.
		toasts.RemoveAll(t => t == null);
		for (int i = 0; i < toasts.Count; i++)
		{
			toasts[i].Last = i == toasts.Count - 1;
			// Orders 0, 10, 20 for three toasts, so each one draws above the older ones.
			toasts[i].UpdateSortingOrder(i * SortingStep);
		}
	}
}
