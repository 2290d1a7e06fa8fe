/*
 * Loads the user's preferences from the server into a UserConfig, starting from InitUserConfig. A
 * failed request or an empty reply leaves an empty default config, and an empty reply also posts
 * that default back. Otherwise the parsed hashtable becomes the config.
 */
using System;
using System.Collections;
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.Helpers.CrossPlatform;
using Sfs2X.Entities.Data;
using UnityEngine;
using TaldaRio.Model.UserConfig;

public class UserConfigManager : SingletonDefault<UserConfigManager>
{
	public UserConfig UserConfig { get; private set; }
	
	public UserConfigManager ()
	{}

	public void InitUserConfig()
	{
		GetUserPrefs();
	}

	void GetUserPrefs()
	{
		UserConfigApiRequests.GetUserPrefs(
			OnReceivedUserPrefs,
			delegate(string e) {
				Debug.LogWarning(":UserConfigManager: Get User Prefs didn't success - error: " + e);
				// On a failed request the default config is built locally only and is not posted.
				UserConfig = new UserConfig("{}");
			}
		);
	}

	void OnReceivedUserPrefs(string _json)
	{
		// Text that doesn't parse to a Hashtable gives null and is handled like an empty reply.
		Hashtable hash = _json.FromJSONString() as Hashtable;

		if (hash == null || _json.Equals("{}") )
		{
			// This assignment must come before the post, because PostUserPrefs serializes the
			// current UserConfig.
			UserConfig = new UserConfig("{}");

			UserConfigApiRequests.PostUserPrefs(
				delegate(string s) {
					Debug.Log(":UserConfigManager: json was empty, Post device config success");
				},
				delegate(string e) {
					Debug.Log(e.ToString());
				}
			);
		}
		else
		{
			UpdateUserConfig(hash);
		}
	}
	
	public void UpdateUserConfig(object hash)
	{
		UserConfig = new UserConfig(hash);
	}
	
}
