using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace TaldaRio
{
	/// <summary>
	/// A sprite whose image comes from the CDN; this build draws nothing, so the image is only fetched.
	/// </summary>
	public class RemoteSprite : MonoBehaviour
	{
		// onLoaded gets whether the image came
		public void SetSprite(string url, Action<bool> onLoaded)
		{
			StartCoroutine(Download(Utils.CombineURL(ProjectSettings.GetCDNUrl(), url), onLoaded));
		}

		private IEnumerator Download(string url, Action<bool> onLoaded)
		{
			UnityWebRequest request = UnityWebRequest.Get(url);
			yield return request.SendWebRequest();
			onLoaded(!request.isNetworkError && !request.isHttpError);
		}
	}
}
