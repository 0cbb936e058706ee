/*
 * Button that opens a web view on URL, inset from the screen edges, and tears it down while Escape
 * is held. Only one web view is kept at a time. Opening is ignored while one is referenced, and
 * destroying clears the reference so a later click can create another.
 */
using UnityEngine;
using ObvaTro;
using UnityEngine.UI;

public class UIButtonWebview : MonoBehaviour
{
    private WebViewObject      m_WebviewObject = null;
    public string                       URL = string.Empty;

    #region Event Method
    void Update()
    {
        // GetKey is true on every frame the key is held. After the first call, DestroyWebview does
        // nothing because the reference is already null.
        if (Input.GetKey(KeyCode.Escape))
        {
            DestroyWebview();
        }
    }
    #endregion

    private void DestroyWebview()
    {
        if (m_WebviewObject != null)
        {
            Destroy(m_WebviewObject);
            m_WebviewObject = null;
        }
    }

    private static System.Action<string> rd;
    public void OnClickWebviewOpen()
    {
        if (m_WebviewObject != null)
            return;

        m_WebviewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        // Messages from the page's JavaScript are only logged; every other callback is null.
        m_WebviewObject.Init(
            cb: (msg) =>
            {
                DebugEmpty.Log(string.Format("CallFromJS[{0}]", msg));
            },
            err: null,
            httpErr: null,
            ld: null,
            enableWKWebView: true,
            started: null,
            hooked: null);
        // Integer division: a 1920x1080 screen gives arguments of 192, 108, 192 and 90.
        m_WebviewObject.SetMargins(Screen.width / 10, Screen.height / 10, Screen.width / 10, Screen.height / 12, false);
        m_WebviewObject.LoadURL(URL);
        m_WebviewObject.SetVisibility(true);
    }
}
