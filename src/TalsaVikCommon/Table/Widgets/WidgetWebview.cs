/*
 * Widget wrapper around a platform web view made by WebViewFactory. Its properties keep some
 * values locally and push each change to the native view, and it forwards the view's messages to
 * OnMessageReceived as path plus data. Init must run before any property setter or LoadUrl,
 * because they all use webview, which CreateWebView assigns. Init creates the view, applies
 * default properties, registers the message handler, and then places the view over a given
 * Transform's screen rectangle or inside a one-eighth screen margin.
 */
using System.Collections;
using System.Collections.Generic;
using TaldaRio;
using TaldaRio.Extensions;
using TaldaRio.WebViewSDK;
using UnityEngine;

public class WidgetWebview : Widget
{
	public delegate void MessageHandler(string message, Dictionary<string, string> parameters);
	public event MessageHandler OnMessageReceived;

	protected Color bgColor = Color.white;
	protected bool showSpinnerWhenLoading = true;
	protected bool visible;
	protected bool useWideViewport;
	protected bool transparent = false;
	protected IWebView webview;
	/// <summary>
	/// Set only by LoadUrl.
	/// </summary>
	public string CurrentUrl { get; protected set; }
	private const CommonLogCategories LOG_CATEGORY = CommonLogCategories.UI;

	public bool Visible
	{
		get
		{
			return visible;
		}

		set
		{
			visible = value;
			if (visible)
			{
				webview.Show();
			}
			else
			{
				webview.Hide();
			}
		}
	}

	public bool BouncesEnable
	{
		get
		{
			return webview.BouncesEnable;
		}

		set
		{
			webview.BouncesEnable = value;
		}
	}

	public bool ImmersiveMode
	{
		get
		{
			return webview.ImmersiveMode;
		}

		set
		{
			webview.ImmersiveMode = value;
		}
	}

	public bool BackButtonEnable
	{
		get
		{
			return webview.BackButtonEnable;
		}

		set
		{
			webview.BackButtonEnable = value;
		}
	}

	ShouldCloseDelegate onWebViewShouldClose;
	public ShouldCloseDelegate OnWebViewShouldClose
	{
		get
		{
			return onWebViewShouldClose;
		}
		set
		{
			// The setter adds to the existing handler chain instead of replacing it, then
			// registers the whole chain again; assigning null leaves the current handlers in
			// place.
			onWebViewShouldClose += value;
			webview.RegisterShouldCloseDelegate(onWebViewShouldClose);
		}
	}


	public bool OpenLinksInExternalBrowser { get; protected set; }

	public bool Transparent
	{
		get 
		{
			return transparent;
		}

		set 
		{
			transparent = value;
			// Setting false resets the background to white, which drops any custom BgColor.
			bgColor = (transparent) ? Color.clear : Color.white;
			webview.SetBackgroundColor(bgColor);
		}
	}

	public Color BgColor
	{
		get 
		{
			return bgColor;
		}

		set 
		{ 
			// Color.clear goes through Transparent so that the flag stays in step with the color;
			// any other color clears the flag.
			if (value == Color.clear)
			{
				Transparent = true;
				return;
			}
			transparent = false;
			bgColor = value;
			webview.SetBackgroundColor(bgColor);
		}
	}

	public bool ShowSpinnerWhenLoading
	{
		get 
		{
			return showSpinnerWhenLoading;
		}
		
		set 
		{ 
			showSpinnerWhenLoading = value;
			webview.SetShowSpinnerWhenLoading(value);
		}
	}

	public bool UseWideViewport
	{
		get 
		{
			return useWideViewport;
		}
		
		set 
		{ 
			useWideViewport = value;
			webview.SetUseWideViewPort(value);
		}
	}

	public bool AutoShowWhenLoadComplete
	{
		get
		{
			return webview.AutoShowWhenLoadComplete;
		}
		set
		{ 
			webview.AutoShowWhenLoadComplete = value; 
		}
	}

	public void Init(bool openLinksInExternalBrowser, Transform box = null)
	{
		OpenLinksInExternalBrowser = openLinksInExternalBrowser;
		CreateWebView();
		if(box!=null)
			SetMargins(box);
		else
			SetDefaultMargins();
	}

	private void CreateWebView()
	{
		gameObject.SetActive(false);

		webview = WebViewFactory.CreateWebView(new Hashtable()).Init(this);
		webview.OpenLinksInExternalBrowser = OpenLinksInExternalBrowser;

		gameObject.SetActive(true);

		// Defaults are applied only after webview is assigned, because every property setter
		// writes to it; subclasses may override them.
		SetDefaultProperties();
		webview.RegisterReceivedMessageDelegate(HandleMessageReceived);
	}

	protected virtual void SetDefaultProperties()
	{
		BouncesEnable = true;
		ImmersiveMode = false;
		BackButtonEnable = true;
		ShowSpinnerWhenLoading = true;
		UseWideViewport = false;
	}

	protected virtual void HandleMessageReceived(IWebView webview, IWebViewMessage message)
	{
		// Messages from any other web view are ignored.
		if (webview != this.webview)
		{
			// This message was not meant for our webview
			return;
		}

		HandleOwnMessage(message);
	}
	
	protected virtual void HandleOwnMessage(IWebViewMessage message)
	{
		PSLog.L(CommonLogCategories.UI, true)(PSLog.Format(CommonLogCategories.UI, "Message received: {0}", message.GetRawMessage()));
		
		if (OnMessageReceived != null)
		{
			OnMessageReceived(message.GetPath(), message.GetData());
		}
	}
	
	protected virtual void SetDefaultMargins()
	{
		int screenWidth = UniWebViewHelper.screenWidth;
		int screenHeight = UniWebViewHelper.screenHeight;
		// For example, a 1080x1920 screen gives margins of 135 on the left and right and 240 on
		// the top and bottom.
		SetMargins(screenWidth / 8, screenHeight / 8, screenWidth / 8, screenHeight / 8);
	}
	
	protected void SetMargins(Transform box)
	{
		//Box screen position
		Camera cam = GameObject.Find("GameCamera").GetComponent<tk2dCamera>().ScreenCamera;
		// Needs a scene object named GameCamera with a tk2dCamera. The box's screen edges are
		// rounded up and passed as left, top, right, bottom from x, y, z, w.
		var boxEdges = ScreenUtils.GetScreenMarginsFromBox(box, cam).CeilToInt();
		SetMargins(boxEdges.x, boxEdges.y, boxEdges.z, boxEdges.w);
	}
	
	protected void SetMargins(int left, int top, int right, int bottom)
	{
		webview.SetMargins(left, top, right, bottom);
	}

	public void LoadUrl(string url){
		CurrentUrl = url;
		PSLog.L(CommonLogCategories.UI, true)(PSLog.Format(CommonLogCategories.UI, "Loading url: {0}", url));
		webview.Load(url);
	}

	public void Destroy()
	{
		// Loading is stopped before the game object is destroyed with no delay.
		webview.Stop();
		TaldaRio.Utils.Destroy(gameObject,0.0f);
	}
}
