// Stand-in for WebViewObject (an in-game web-view plug-in for Unity): no browser here; it keeps the callback, the page
// asked for and its visibility. A page may call back through CallFromJS, as the page's "unity:" links do.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> callback;
    private string url;
    private bool visibility;

    public void Init(Action<string> cb)
    {
        callback = cb;
    }

    public void LoadURL(string url)
    {
        this.url = url;
    }

    public void EvaluateJS(string js)
    {
    }

    public void SetVisibility(bool v)
    {
        visibility = v;
    }

    public void CallFromJS(string message)
    {
        if (callback != null)
            callback(message);
    }
}
