/*
 * Shows a web view inside a popup. The url setter only stores the address; Update loads it once
 * the popup reaches the Active state and then clears it, so each assigned address loads once. The
 * view is made visible when its load completes and hidden when the close button is clicked.
 */
using DG.Tweening;
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupWebview : PopupPage
{
    private string _url;
    public string url
    {
       set
       {
          _url = value;
       }
    }

    public WebView webView;
    protected override void Awake()
    {
        base.Awake();

        // Falls back to the child at ImageBg/WebView when the field is not assigned in the
        // inspector.
        if(webView == null)
            webView = transform.Find("ImageBg/WebView").GetComponent<WebView>();

        webView.onLoadCompleteCallback = OnOpenWebViewLoadComplete;
        webView.callback = WebViewCallback;
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
        // Waiting for Active means a url assigned while the popup is still opening is loaded once
        // it has opened.
        if(_url != null && _popupPageState == PageState.Active)
        {
            Debug.Log("load url");
            webView.LoadURL(_url);
            _url = null;
        }
    }

    protected virtual void OnOpenWebViewLoadComplete(WebView _webView)
    {
        _webView.visibility = true;
    }

    protected void CloseWebView()
    {
        webView.visibility = false;
    }

    private void WebViewCallback(string msg)
    {
    }

    public override void OutputButtonClick(Button button)
    {
        base.OutputButtonClick(button);
        switch(button.name)
        {
            case "ButtonClose":
                CloseWebView();
            break;
        }
    }
}
