// Stands in for the deltaDNA analytics service (the game's PSDeltaDNA wrapper included): events are kept in Events
// instead of being sent.
using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio.DeltaDNA
{
	public class EventBuilder
	{
		public readonly Dictionary<string, object> Params = new Dictionary<string, object>();

		public EventBuilder AddParam(string key, object value)
		{
			Params[key] = value;
			return this;
		}
	}

	public class PSDeltaDNA : MonoBehaviour
	{
		public readonly List<KeyValuePair<string, EventBuilder>> Events = new List<KeyValuePair<string, EventBuilder>>();

		public static PSDeltaDNA Instance
		{
			get
			{
				PSDeltaDNA sdk = FindObjectOfType<PSDeltaDNA>();
				return sdk != null ? sdk : new GameObject("PSDeltaDNA").AddComponent<PSDeltaDNA>();
			}
		}

		public void SendEvent(string name, EventBuilder builder)
		{
			Events.Add(new KeyValuePair<string, EventBuilder>(name, builder));
		}
	}
}
