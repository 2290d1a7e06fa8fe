using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// The game's texts by key, read from the locale file Resources/Locales/LocaleCode.
	/// </summary>
	public class Locales : Singleton<Locales, SingletonNoFeatures>
	{
		public string LocaleCode { get; private set; }

		public string LocaleCultureCode { get; private set; }

		private Dictionary<string, string> texts = new Dictionary<string, string>();

		protected override void Initialize()
		{
			base.Initialize();
			LocaleCode = "en";
			LocaleCultureCode = "en_GB";
			TextAsset file = Resources.Load<TextAsset>("Locales/" + LocaleCode);
			if (file != null)
			{
				texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
			}
		}

		// The texts whose keys match the pattern
		public List<string> GetMatching(Wildcard pattern)
		{
			List<string> matching = new List<string>();
			foreach (KeyValuePair<string, string> text in texts)
			{
				if (pattern.IsMatch(text.Key))
				{
					matching.Add(text.Value);
				}
			}
			return matching;
		}

		// The text of the key with the arguments put in, or the key itself when it has no text
		public string Get(string key, params object[] args)
		{
			string text;
			if (!texts.TryGetValue(key, out text))
			{
				return key;
			}
			return args.Length == 0 ? text : string.Format(text, args);
		}

		// The text of the key, or def when it has no text
		public string GetDefault(string key, string def)
		{
			string text;
			return texts.TryGetValue(key, out text) ? text : def;
		}
	}
}
