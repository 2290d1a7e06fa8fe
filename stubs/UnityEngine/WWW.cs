// Stand-in for UnityEngine.WWW (Unity engine): a view on a UnityWebRequest, as Unity's own WWW is built on one;
// yielding it waits until the reply has arrived.
using System.Collections;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : IEnumerator
	{
		readonly UnityWebRequest request;

		public WWW(UnityWebRequest request)
		{
			this.request = request;
		}

		public bool isDone { get { return request.downloadHandler.isDone || request.error != null; } }
		public string error { get { return request.error; } }
		public byte[] bytes { get { return request.downloadHandler.m_Data; } }
		public string text { get { return request.downloadHandler.text; } }

		// The reply as an image, or null when it is not one
		public Texture2D texture
		{
			get
			{
				Texture2D texture = new Texture2D(2, 2);
				return texture.LoadImage(bytes) ? texture : null;
			}
		}

		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !isDone; }
		void IEnumerator.Reset() { }
	}
}
