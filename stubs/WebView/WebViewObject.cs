// Stand-in for the web view plug-in (WebViewObject): accepts every call and shows no page.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public void Init(Action<string> cb = null, bool transparent = false, string ua = "")
    {
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void LoadURL(string url)
    {
    }

    public void SetVisibility(bool v)
    {
    }
}
