// Stand-in for TaldaRio.WebViewSDK and UniWebViewHelper (the native web view on the device): a web view that keeps
// the URL it was asked to load, its margins, visibility, background and settings, and renders nothing. A page's
// message reaches the registered handler only when a test raises one (WebViewStandIn.RaiseMessage).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio.WebViewSDK
{
	public delegate bool ShouldCloseDelegate(IWebView webView);

	public delegate void ReceivedMessageDelegate(IWebView webView, IWebViewMessage message);

	public interface IWebView
	{
		bool BouncesEnable { get; set; }
		bool ImmersiveMode { get; set; }
		bool BackButtonEnable { get; set; }
		bool AutoShowWhenLoadComplete { get; set; }
		bool OpenLinksInExternalBrowser { set; }
		void Show();
		void Hide();
		void Load(string url);
		void Stop();
		void SetBackgroundColor(Color color);
		void SetShowSpinnerWhenLoading(bool show);
		void SetUseWideViewPort(bool use);
		void SetMargins(int left, int top, int right, int bottom);
		void RegisterShouldCloseDelegate(ShouldCloseDelegate shouldClose);
		void RegisterReceivedMessageDelegate(ReceivedMessageDelegate received);
	}

	public interface IWebViewMessage
	{
		string GetRawMessage();
		string GetPath();
		Dictionary<string, string> GetData();
	}

	public static class WebViewFactory
	{
		public static WebViewStandIn CreateWebView(Hashtable options)
		{
			return new WebViewStandIn();
		}
	}

	public class WebViewStandIn : IWebView
	{
		// The web views created so far whose owner is still alive
		static readonly List<WebViewStandIn> created = new List<WebViewStandIn>();

		ShouldCloseDelegate shouldClose;
		ReceivedMessageDelegate received;

		public MonoBehaviour Owner { get; private set; }
		public string Url { get; private set; }
		public bool Visible { get; private set; }
		public bool Stopped { get; private set; }
		public int[] Margins { get; private set; }
		public Color BackgroundColor { get; private set; }
		public bool ShowSpinnerWhenLoading { get; private set; }
		public bool UseWideViewPort { get; private set; }
		public bool BouncesEnable { get; set; }
		public bool ImmersiveMode { get; set; }
		public bool BackButtonEnable { get; set; }
		public bool AutoShowWhenLoadComplete { get; set; }
		public bool OpenLinksInExternalBrowser { get; set; }

		public IWebView Init(MonoBehaviour owner)
		{
			created.RemoveAll(w => !w.Owner);
			Owner = owner;
			created.Add(this);
			return this;
		}

		// The last web view that the behaviour created
		public static WebViewStandIn Of(MonoBehaviour owner)
		{
			return created.FindLast(w => w.Owner == owner);
		}

		public void Show() { Visible = true; }
		public void Hide() { Visible = false; }
		public void Load(string url) { Url = url; }
		public void Stop() { Stopped = true; Visible = false; }
		public void SetBackgroundColor(Color color) { BackgroundColor = color; }
		public void SetShowSpinnerWhenLoading(bool show) { ShowSpinnerWhenLoading = show; }
		public void SetUseWideViewPort(bool use) { UseWideViewPort = use; }
		public void SetMargins(int left, int top, int right, int bottom) { Margins = new[] { left, top, right, bottom }; }
		public void RegisterShouldCloseDelegate(ShouldCloseDelegate shouldClose) { this.shouldClose = shouldClose; }
		public void RegisterReceivedMessageDelegate(ReceivedMessageDelegate received) { this.received = received; }

		// The page sends "uniwebview://path?key=value": path "close" asks to close the view (it closes if the
		// should-close handler agrees), any other goes to the message handler
		public void RaiseMessage(string raw)
		{
			Message message = new Message(raw);
			if (message.GetPath() == "close")
			{
				if (shouldClose == null || shouldClose(this)) Stop();
			}
			else if (received != null)
			{
				received(this, message);
			}
		}

		class Message : IWebViewMessage
		{
			readonly string raw, path;
			readonly Dictionary<string, string> data = new Dictionary<string, string>();

			public Message(string raw)
			{
				this.raw = raw;
				string rest = raw.Substring(raw.IndexOf("://", StringComparison.Ordinal) + 3);
				int query = rest.IndexOf('?');
				path = query < 0 ? rest : rest.Substring(0, query);
				if (query < 0) return;
				foreach (string pair in rest.Substring(query + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					data[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
			}

			public string GetRawMessage() { return raw; }
			public string GetPath() { return path; }
			public Dictionary<string, string> GetData() { return data; }
		}
	}
}

// The device screen's size in pixels, as the web view measures it
public static class UniWebViewHelper
{
	public static int screenWidth { get { return UnityEngine.Screen.width; } }
	public static int screenHeight { get { return UnityEngine.Screen.height; } }
}
