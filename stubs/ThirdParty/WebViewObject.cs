// Stand-in for WebViewObject (an in-game web-view plug-in for Unity): no browser here. LoadURL fetches the page over
// HTTP (in the background) and keeps its text without the markup and its "unity:" links, which a page uses to call
// back into the game (CallFromJS, as the plug-in's page bridge does). Describe gives the visible pages for the text
// screen; Click follows a page link by its text.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    static readonly List<WebViewObject> sLive = new List<WebViewObject>();
    static readonly HttpClient sHttp = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    static readonly Regex sLink = new Regex("<a[^>]*href=\"unity:([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static readonly Regex sTag = new Regex("<[^>]*>");

    private Action<string> callback;
    private string url;
    private bool visibility;
    private volatile string mText = "(loading)";
    private readonly List<KeyValuePair<string, string>> mLinks = new List<KeyValuePair<string, string>>();

    public void Init(Action<string> cb)
    {
        callback = cb;
        lock (sLive) if (!sLive.Contains(this)) sLive.Add(this);
    }

    public void LoadURL(string url)
    {
        this.url = url;
        mText = "(loading)";
        sHttp.GetStringAsync(url).ContinueWith(t =>
        {
            if (t.IsFaulted || t.IsCanceled)
            {
                mText = "(the page could not be loaded)";
                return;
            }
            string html = t.Result;
            lock (mLinks)
            {
                mLinks.Clear();
                foreach (Match m in sLink.Matches(html))
                    mLinks.Add(new KeyValuePair<string, string>(sTag.Replace(m.Groups[2].Value, "").Trim(), m.Groups[1].Value));
            }
            mText = Regex.Replace(sTag.Replace(sLink.Replace(html, ""), " "), @"\s+", " ").Trim();
        });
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

    void OnDestroy()
    {
        lock (sLive) sLive.Remove(this);
    }

    /// <summary>The visible pages: "[web] url", the page's text and its links.</summary>
    public static string Describe()
    {
        StringBuilder sb = new StringBuilder();
        lock (sLive)
        {
            foreach (WebViewObject w in sLive)
            {
                if (w == null || !w.visibility) continue;
                sb.Append("[web] ").Append(w.url).Append('\n');
                sb.Append("  page \"").Append(w.mText).Append("\"\n");
                lock (w.mLinks)
                    foreach (KeyValuePair<string, string> link in w.mLinks)
                        sb.Append("  link \"").Append(link.Key).Append("\" (unity:").Append(link.Value).Append(")\n");
            }
        }
        return sb.ToString();
    }

    /// <summary>Follows the link with this text on a visible page; false when no page has one.</summary>
    public static bool Click(string text)
    {
        WebViewObject target = null;
        string message = null;
        lock (sLive)
        {
            foreach (WebViewObject w in sLive)
            {
                if (w == null || !w.visibility) continue;
                lock (w.mLinks)
                    foreach (KeyValuePair<string, string> link in w.mLinks)
                        if (link.Key == text) { target = w; message = link.Value; }
            }
        }
        if (target == null) return false;
        target.CallFromJS(message);
        return true;
    }
}
