// Stand-in for the UniWebView plug-in (a native web view component): nothing is shown or
// fetched. Load reports the load's begin and, on the next frame, its success; Show and Hide keep
// the visible state; no message comes from the page and the user never closes the view.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None
}

public class UniWebViewMessage
{
    public string path { get; private set; }

    public Dictionary<string, string> args { get; private set; }
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

    public delegate void LoadBeginDelegate(UniWebView webView, string loadingUrl);

    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event LoadCompleteDelegate OnLoadComplete;

    public event LoadBeginDelegate OnLoadBegin;

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public event ReceivedMessageDelegate OnReceivedMessage;

    private bool loadPending;

    public string url { get; set; }

    public bool StandInVisible { get; private set; }

    public void SetBackgroundColor(Color color)
    {
    }

    public void SetShowSpinnerWhenLoading(bool show)
    {
    }

    public void SetUseWideViewPort(bool use)
    {
    }

    public void Load()
    {
        if (OnLoadBegin != null)
        {
            OnLoadBegin(this, url);
        }
        loadPending = true;
    }

    public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        StandInVisible = true;
        if (finishAction != null)
        {
            finishAction();
        }
    }

    public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
    {
        StandInVisible = false;
        if (finishAction != null)
        {
            finishAction();
        }
    }

    private void Update()
    {
        if (!loadPending)
        {
            return;
        }
        loadPending = false;
        if (OnLoadComplete != null)
        {
            OnLoadComplete(this, true, null);
        }
    }
}
