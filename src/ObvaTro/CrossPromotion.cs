/*
 * Shows a cross-promotion popup for another game. A JSON config is downloaded into a shared
 * CrossPromotionInfo, the entry with the requested name is looked up, and its image is taken from
 * a local cache or downloaded and cached; the popup opens only after that image step succeeds.
 * Initialize stores the config URL and game name in static fields and raises onInitialize. Each
 * CrossPromotion component replays the stored pair in Start and then listens for later calls.
 * Static loading strings act as guards, so a repeat request for the same URL or name is ignored
 * while one is in progress. Clicking the link opens the Google Play URL with referrer parameters
 * appended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ObvaTro
{
    /// <summary>
    /// Filled by JsonUtility from the downloaded config; items is the list that GetItem searches by
    /// name.
    /// </summary>
    [Serializable]
    public struct CrossPromotionInfo
    {
        /// <summary>
        /// One promoted game's name, image URLs and store links as read from the config JSON. A
        /// name-only Item with empty URLs stands in for an entry that was not found.
        /// </summary>
        [Serializable]
        public struct Item
        {
            public string name;
            public string imageUrl;
            public string imageUrlBanner;
            public string urlAppStore;
            public string urlGooglePlay;
            public string urlOneStore;

            public Item(string newName)
            {
                name = newName;
                imageUrl = string.Empty;
                imageUrlBanner = string.Empty;
                urlAppStore = string.Empty;
                urlGooglePlay = string.Empty;
                urlOneStore = string.Empty;
            }

            /// <summary>
            /// Only the Google Play link is returned, so urlAppStore and urlOneStore never affect
            /// the link the popup opens.
            /// </summary>
            public string marketUrl
            {
                get
                {
                    return urlGooglePlay;
                }
            }

            /// <summary>
            /// campaignContent ends up as utm_campaign; see GenerateReferrerUrl.
            /// </summary>
            public string GetReferrerUrl(string campaignSource, string campaignMedium, string campaignContent)
            {
                return GenerateReferrerUrl(marketUrl, campaignSource, campaignMedium, campaignContent);
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name that returns the first match. When items is
        /// null or has no match, a fresh Item with empty URLs comes back, so the later image load
        /// stops at its empty-URL check and the popup is not shown.
        /// </summary>
        public CrossPromotionInfo.Item GetItem(string szName)
        {
            if (this.items != null)
            {
                foreach (var item in items)
                {
                    if (item.name == szName)
                        return item;
                }
            }
            return new CrossPromotionInfo.Item(szName);
        }

        public List<Item> items;

        /// <summary>
        /// The referrer value is percent-encoded (%3D for '=', %26 for '&amp;') so the three utm
        /// pairs stay inside the single referrer parameter. It starts with '&amp;' and is appended
        /// directly to the market URL.
        /// </summary>
        const string REFERRER_URL = "&referrer=utm_source%3D{0}%26utm_medium%3D{1}%26utm_campaign%3D{2}";
        /// <summary>
        /// Example: source "CrossPromotion", medium "popup" and content "com.x.y" append
        /// &amp;referrer=utm_source%3DCrossPromotion%26utm_medium%3Dpopup%26utm_campaign%3Dcom.x.y.
        /// The arguments are inserted as given and are not encoded here.
        /// </summary>
        public static string GenerateReferrerUrl(string marketUrl, string campaignSource, string campaignMedium, string campaignContent)
        {
            return marketUrl + string.Format(REFERRER_URL
                 , campaignSource
                 , campaignMedium
                 , campaignContent
                 );
        }

    }

    public class CrossPromotion : MonoBehaviour
    {
        /// <summary>
        /// Last values passed to Initialize, replayed by components that reach Start after that
        /// call.
        /// </summary>
        static string s_szInitConfigUrl = string.Empty;
        static string s_szInitGameName = string.Empty;
        /// <summary>
        /// Set while a config download or an item display is in progress for that value. LoadConfig
        /// and ShowCrossPromotion(string) return early when asked for the value already stored
        /// here.
        /// </summary>
        static string s_szLoadingConfigUrl = string.Empty;
        static string s_szLoadingCrossName = string.Empty;

        static CrossPromotionInfo s_info = new CrossPromotionInfo();
        public static CrossPromotionInfo info { get { return s_info; } }
        /// <summary>
        /// True while either guard string is non-empty.
        /// </summary>
        public static bool isLoading { get { return !(string.IsNullOrEmpty(s_szLoadingConfigUrl) && string.IsNullOrEmpty(s_szLoadingCrossName)); } }

        /// <summary>
        /// Raised by Initialize; each component subscribes in Start and unsubscribes in OnDestroy.
        /// </summary>
        private static EventEx.Type<string, string> onInitialize;
        /// <summary>
        /// Subfolder of Application.persistentDataPath that holds cached promotion images.
        /// </summary>
        static readonly string CROSS_IMAGE_PATH = "CrossImage";

        [SerializeField]
        private string m_szCampaignSource = "CrossPromotion";
        [SerializeField]
        private string m_szCampaignMedium = "popup";
        /// <summary>
        /// Built for each item in ShowCrossPromotion and opened by OnClickCrossLink.
        /// </summary>
        private string m_szReferrerUrl = string.Empty;

        [SerializeField]
        private GameObject m_objPopup;
        [SerializeField]
        private Text m_txtCrossGame;
        [SerializeField]
        private RawImage m_imgCrossGame;
        [SerializeField]
        private Button m_btnCrossLink;

        /// <summary>
        /// Item and texture for the popup being shown. The texture is cleared at the start of each
        /// image load and is set only when a cached or downloaded texture is available.
        /// </summary>
        CrossPromotionInfo.Item m_currentCrossItem;
        Texture2D m_texCrossItem;

        /// <summary>
        /// Raised after the popup has been activated with a loaded image.
        /// </summary>
        public static EventEx.Type onOpenedCrossPromotion;

        /// <summary>
        /// Handles for the config and image coroutines. Each is stopped before a new one starts, so
        /// a component runs at most one of each at a time.
        /// </summary>
        private MonoCoroutine m_coConfig;
        private MonoCoroutine m_coImage;

        /// <summary>
        /// Initialize the cross promotion.
        /// </summary>
        /// <param name="szConfigUrl">An url of configuration json file that is located in CDN.</param>
        /// <param name="szGameName">A game name that is corresponded with configuration.</param>
        public static void Initialize(string szConfigUrl, string szGameName)
        {
            DebugEmpty.LogFormat("CrossPromotion.Initialize({0}, {1}) - started", szConfigUrl, szGameName);

            // Stored before the event is raised, so components that have not reached Start yet
            // still pick these values up there.
            s_szInitConfigUrl = szConfigUrl;
            s_szInitGameName = szGameName;

            onInitialize.Call(szConfigUrl, szGameName);
        }

        /// <summary>
        /// Loads the config first and shows the named game only from the success callback, so the
        /// lookup runs against the freshly parsed s_info.
        /// </summary>
        private void ShowCrossPromotion(string szConfigUrl, string szGameName)
        {
            DebugEmpty.LogFormat("CrossPromotion.ShowCrossPromotion({0}, {1}) - started", szConfigUrl, szGameName);

            LoadConfig(szConfigUrl, () => {
                ShowCrossPromotion(szGameName);
            });
        }

        private void LoadConfig(string szConfigUrl, EventEx.On onLoaded)
        {
            // A repeat of the URL already being loaded is ignored. The callback handed to
            // SafeStartCo clears this guard, after which the same URL can be requested again.
            if (s_szLoadingConfigUrl == szConfigUrl)
                return;

            s_szLoadingConfigUrl = szConfigUrl;

            this.SafeStopCo(ref m_coConfig);
            this.SafeStartCo(ref m_coConfig, CoGetRequest(szConfigUrl, onLoaded), () => {
                s_szLoadingConfigUrl = string.Empty;
            });
        }

        /// <summary>
        /// Public entry that uses whatever config is already in s_info, without downloading. The
        /// popup appears only when the image step calls OnImageLoaded.
        /// </summary>
        public void ShowCrossPromotion(string szGameName)
        {
            if (s_szLoadingCrossName == szGameName)
                return;

            s_szLoadingCrossName = szGameName;

            m_currentCrossItem = s_info.GetItem(szGameName);
            // Passes this app's identifier as campaign content, so utm_campaign carries it.
            m_szReferrerUrl = m_currentCrossItem.GetReferrerUrl(m_szCampaignSource, m_szCampaignMedium, Application.identifier);

            if (m_txtCrossGame != null)
            {
                m_txtCrossGame.text = szGameName;
            }

            if (m_btnCrossLink != null)
            {
                // Listeners are cleared first so repeated calls do not stack OnClickCrossLink
                // handlers on the button.
                m_btnCrossLink.onClick.RemoveAllListeners();
                m_btnCrossLink.onClick.AddListener(OnClickCrossLink);
            }

            this.SafeStopCo(ref m_coImage);
            // No failure callback is passed, so a missing or failed image leaves the popup hidden.
            // The completion callback clears the name guard.
            this.SafeStartCo(ref m_coImage, CoLoadImage(m_currentCrossItem.imageUrl, OnImageLoaded), () => {
                s_szLoadingCrossName = string.Empty;
            });
        }

        private void OnImageLoaded()
        {
            if (m_imgCrossGame != null)
            {
                if (m_texCrossItem != null)
                {
                    m_imgCrossGame.enabled = true;
                    m_imgCrossGame.texture = m_texCrossItem;
                }
                else
                {
                    m_imgCrossGame.enabled = false;
                }
            }

            // The popup is activated even when m_imgCrossGame is not assigned.
            m_objPopup.SafeSetActive(true);

            onOpenedCrossPromotion.Call();
        }

        /// <summary>
        /// Downloads the config JSON and replaces s_info with the parsed result before calling
        /// onSuccess. Only a network error takes the error branch; any other response is read as
        /// text, and an empty body reports "json is empty".
        /// </summary>
        private IEnumerator CoGetRequest(string uri, EventEx.On onSuccess, EventEx.On<string> onFailed = null)
        {
            if (string.IsNullOrEmpty(uri))
            {
                if (onFailed != null) onFailed("url is empty");
                yield break;
            }

            using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
            {
                yield return webRequest.SendWebRequest();

                // Only the last path segment is used, and only to label the log lines.
                string[] pages = uri.Split('/');
                int page = pages.Length - 1;

                if (webRequest.isNetworkError)
                {
                    DebugEmpty.Log(pages[page] + ": Error: " + webRequest.error);
                    if (onFailed != null)
                        onFailed(webRequest.error);
                }
                else
                {
                    while (!webRequest.downloadHandler.isDone) yield return null;

                    string szConfigJson = webRequest.downloadHandler.text;

                    DebugEmpty.Log(pages[page] + ":\nReceived: " + szConfigJson);

                    if (string.IsNullOrEmpty(szConfigJson))
                    {
                        if (onFailed != null) onFailed("json is empty");
                    }
                    else
                    {
                        // The whole shared info is replaced, so items from an earlier config are
                        // gone after this.
                        s_info = JsonUtility.FromJson<CrossPromotionInfo>(webRequest.downloadHandler.text);
                        if (onSuccess != null) onSuccess();
                    }
                }
            }
        }

        /// <summary>
        /// Tries the cached file first and downloads only when that leaves no texture. A successful
        /// download is written to the cache before the texture is used.
        /// </summary>
        IEnumerator CoLoadImage(string url, EventEx.On onSuccess, EventEx.On<string> onFailed = null)
        {
            m_texCrossItem = null;

            if (string.IsNullOrEmpty(url))
            {
                if (onFailed != null) onFailed("url is empty");
                yield break;
            }

            IEnumerator coLoadSaved = CoLoadSavedImage(url);
            while (coLoadSaved.MoveNext()) yield return null;
            if (m_texCrossItem != null)
            {
                if (onSuccess != null) onSuccess();
                yield break;
            }

            using (WWW www = new WWW(url))
            {
                yield return www;

                while (!www.isDone) yield return null;

                if (www.texture == null)
                {
                    DebugEmpty.LogErrorFormat("CrossPromotion.CoLoadImage({0}) is failed! - {1}", url, www.error);
                    if (onFailed != null) onFailed(www.error);
                }
                else
                {
                    DebugEmpty.LogFormat("CrossPromotion.CoLoadImage({0}) is success", url);
                    // Saved under the file name derived from the URL, so later loads of the same
                    // URL are served from disk by CoLoadSavedImage.
                    SaveImage(www.bytes, url);
                    m_texCrossItem = www.texture;
                    if (onSuccess != null) onSuccess();
                }
            }
        }

        public void OnClickClose()
        {
            m_objPopup.SafeSetActive(false);
        }

        public void OnClickCrossLink()
        {
            Application.OpenURL(m_szReferrerUrl);
            LogClickCross(m_currentCrossItem);
        }

        void OnDestroy()
        {
            // Matches the Add in Start so the static event stops calling this component once it is
            // destroyed.
            onInitialize.Delete(ShowCrossPromotion);
        }

        void Start()
        {
            // Hides the popup until an image has loaded.
            OnClickClose();

            // Replays an Initialize that ran before this component started. Subscribing afterwards
            // covers later calls.
            ShowCrossPromotion(s_szInitConfigUrl, s_szInitGameName);

            onInitialize.Add(ShowCrossPromotion);
        }

        static string GetImageSavePath()
        {
            return System.IO.Path.Combine(Application.persistentDataPath, CROSS_IMAGE_PATH);
        }

        static string GetImageSavePath(string szImageName)
        {
            return System.IO.Path.Combine(GetImageSavePath(), szImageName);
        }

        /// <summary>
        /// Writes raw image bytes to the cache. Null or empty bytes and an empty URL are ignored,
        /// and write errors are logged instead of thrown.
        /// </summary>
        public static void SaveImage(byte[] bytesImage, string url)
        {
            if (bytesImage == null || bytesImage.Length <= 0)
                return;

            if (string.IsNullOrEmpty(url))
                return;

            // The cache file is named by url.GetFileNameFromUrl(), so different URLs that map to
            // the same name share one file.
            var savePath = GetImageSavePath(url.GetFileNameFromUrl());
            var savedDirectory = System.IO.Path.GetDirectoryName(savePath);
            if (!System.IO.Directory.Exists(savedDirectory))
            {
                System.IO.Directory.CreateDirectory(savedDirectory);
            }

            try
            {
                System.IO.File.WriteAllBytes(savePath, bytesImage); // 파일 생성
                DebugEmpty.LogFormat("CrossPromotion.SaveImage({0}) is success.", url);
            }
            catch (Exception e)
            {
                DebugEmpty.LogErrorFormat("CrossPromotion.SaveImage({0}) is failed! path = {1}, error = {2}", url, savePath, e.Message);
            }
        }

        /// <summary>
        /// Loads the cached image for szUrl into m_texCrossItem. A missing folder, a missing file
        /// or an unreadable image leaves it null, which CoLoadImage takes as the signal to
        /// download.
        /// </summary>
        public IEnumerator CoLoadSavedImage(string szUrl)
        {
            m_texCrossItem = null;

            if (string.IsNullOrEmpty(szUrl))
                yield break;

            string tempPath = GetImageSavePath(szUrl.GetFileNameFromUrl());
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(tempPath)))
            {
                DebugEmpty.LogFormat("CrossPromotion.CoLoadSavedImage({0}) is failed! path({1}) is not exist", szUrl, tempPath);
                yield break;
            }

            if (!System.IO.File.Exists(tempPath))
            {
                DebugEmpty.LogFormat("CrossPromotion.CoLoadSavedImage({0}) is failed! file({1}) is not exist", szUrl, tempPath);
                yield break;
            }

            using (WWW www = new WWW("file://" + tempPath))
            {
                yield return www;

                while (!www.isDone) yield return null;

                if (www.texture == null)
                {
                    DebugEmpty.LogErrorFormat("CrossPromotion.CoLoadSavedImage({0}) is failed! - {1}", szUrl, www.error);
                }
                else
                {
                    DebugEmpty.LogFormat("CrossPromotion.CoLoadSavedImage({0}) is success - {1}", szUrl, tempPath);
                    m_texCrossItem = www.texture;
                }
            }
        }

        public static void LogClickCross(CrossPromotionInfo.Item clickItem)
        {
        }
    }
}
