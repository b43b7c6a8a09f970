// Stand-in for the in-app web view plugin (WebView): nothing is shown; a page "loads" over one frame, then onLoadCompleteCallback runs.
using System;
using UnityEngine;

public class WebView : MonoBehaviour
{
    public Action<WebView> onLoadCompleteCallback;
    /// <summary>Messages the page sends to the game; the stand-in's pages send none.</summary>
    public Action<string> callback;
    public bool visibility;
    public string url { get; private set; }

    public void LoadURL(string url)
    {
        this.url = url;
        Debug.Log("WebView load " + url);
        Engine.ScheduleFrame(() => { if (!destroyed && this.url == url && onLoadCompleteCallback != null) onLoadCompleteCallback(this); });
    }
}
