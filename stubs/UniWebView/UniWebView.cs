// Stand-in for UniWebView: the web view component. Nothing is rendered; it records what it was asked
// (the frame, every URL loaded, whether it is shown).
using System.Collections.Generic;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    /// <summary>The screen rect the view covers.</summary>
    public Rect Frame { get; set; }
    /// <summary>The last URL loaded (null before any Load).</summary>
    public string url;
    /// <summary>Every URL loaded, in order.</summary>
    public readonly List<string> loadedUrls = new List<string>();
    /// <summary>Whether the view is on screen (Show sets it, Hide clears it).</summary>
    public bool isShown;

    public void Load(string url)
    {
        this.url = url;
        loadedUrls.Add(url);
    }

    public bool Show() { isShown = true; return true; }
    public bool Hide() { isShown = false; return true; }
}
