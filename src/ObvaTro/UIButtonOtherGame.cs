/*
 * Shows a banner for one randomly picked cross-promotion item and opens its referrer link when
 * tapped. Each time the object is enabled, Initialize hides the button, builds a copy of the
 * shared item list without this game's own entry (only on the first run), picks an item and starts
 * CoLoadImage. That coroutine first tries a copy cached under the persistent data path. On a miss
 * it downloads the banner and saves its bytes, and on success OnImageLoaded shows the texture and
 * the button. Both loaders share m_texCrossItem: each clears it first and sets it only on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    public class UIButtonOtherGame : MonoBehaviour
    {
        [SerializeField]
        GameObject  m_objButton;
        [SerializeField]
        RawImage    m_imgCrossGame;
        [SerializeField]
        Button      m_btnCrossLink;

        /// <summary>
        /// Filtered copy built on the first Initialize that finds items and reused afterwards, so
        /// later changes to the shared list do not reach it.
        /// </summary>
        List<CrossPromotionInfo.Item> 	m_lstCrossItems;
        Texture2D						m_texCrossItem;
        [SerializeField]
        string							m_szSelfItemName = string.Empty;
        [SerializeField]
        string							m_szCampaignSource = "CrossPromotion";
        [SerializeField]
        string							m_szCampaignMedium = "UIButtonOtherGame";
        /// <summary>
        /// While this coroutine runs, Initialize returns early, so only one image load is in flight
        /// at a time.
        /// </summary>
        MonoCoroutine					m_coImage;

        /// <summary>
        /// Set by Initialize before the image load starts and read by OnClickCrossLink.
        /// </summary>
        CrossPromotionInfo.Item m_currentCrossItem;

        static readonly string CROSS_IMAGE_PATH = "CrossImage";

        // PUBLIC: STATIC_METHODS
        //-------------------------------------------------------
        static string GetImageSavePath()
        {
            return Path.Combine(Application.persistentDataPath, CROSS_IMAGE_PATH);
        }

        /// <summary>
        /// Path.Combine places the image name inside the CrossImage folder under
        /// persistentDataPath; the loader and the saver both use this path.
        /// </summary>
        static string GetImageSavePath(string szImageName)
        {
            return Path.Combine(GetImageSavePath(), szImageName);
        }

        public void Initialize()
        {
            // The button stays hidden until an image load succeeds, so every early return below
            // leaves it hidden.
            this.m_objButton.SafeSetActive(false);

            // A load already running keeps its own pick; starting another would also write
            // m_texCrossItem.
            if (m_coImage != null && m_coImage.isRunning)
            {
                return;
            }

            if (CrossPromotion.info.items == null || CrossPromotion.info.items.Count <= 0)
            {
                return;
            }

            if (this.m_lstCrossItems == null)
            {
                this.m_lstCrossItems = new List<CrossPromotionInfo.Item>(CrossPromotion.info.items);

                // Walking backwards lets RemoveAt drop every entry named m_szSelfItemName without
                // skipping the element that shifts into the freed slot.
                for (int i = this.m_lstCrossItems.Count - 1; i >= 0; --i)
                {
                    if (this.m_lstCrossItems[i].name == this.m_szSelfItemName)
                    {
                        this.m_lstCrossItems.RemoveAt(i);
                    }
                }
            }

            // The list is empty here when every item was this game's own entry.
            if (this.m_lstCrossItems == null || this.m_lstCrossItems.Count <= 0)
            {
                return;
            }


            this.m_currentCrossItem = this.m_lstCrossItems.PickRandomElement();

            if (m_btnCrossLink != null)
            {
                // Clearing first keeps repeated enables from stacking duplicate click handlers.
                this.m_btnCrossLink.onClick.RemoveAllListeners();
                this.m_btnCrossLink.onClick.AddListener(OnClickCrossLink);
            }

            // No failure handler is passed, so a failed load leaves the button hidden.
            this.SafeStartCo(
                    ref this.m_coImage,
                    this.CoLoadImage(this.m_currentCrossItem.imageUrlBanner, this.OnImageLoaded, null),
                    null);
        }

        void OnImageLoaded()
        {
            if (this.m_imgCrossGame != null)
            {
                if (this.m_texCrossItem != null)
                {
                    this.m_imgCrossGame.enabled = true;
                    this.m_imgCrossGame.texture = this.m_texCrossItem;
                }
                else
                {
                    this.m_imgCrossGame.enabled = false;
                }
            }

            this.m_objButton.SafeSetActive(true);
        }

        // RUNTIME_METHODS
        //-------------------------------------------------------
        IEnumerator CoLoadImage(string url, EventEx.On onSuccess, EventEx.On<string> onFailed)
        {
            // Clearing here means a texture from an earlier pick is never shown after this load
            // fails.
            this.m_texCrossItem = null;

            if (string.IsNullOrEmpty(url))
            {
                if (onFailed != null)
                {
                    onFailed("url is empty");
                }
                yield break;
            }

            // LOAD: SAVED_IMAGE
            IEnumerator coLoadSaved = this.CoLoadSavedImage(url);
            // Steps the cache loader by hand, one frame per step. Its own isDone loop does the
            // waiting, and it leaves m_texCrossItem set or null.
            while (coLoadSaved.MoveNext())
            {
                yield return null;
            }
            // A cache hit skips the network request entirely.
            if (this.m_texCrossItem != null)
            {
                if (onSuccess != null)
                {
                    onSuccess();
                }

                yield break;
            }

            using (WWW www = new WWW(url))
            {
                yield return www;
                while (www.isDone == false)
                {
                    yield return null;
                }

                // A null texture counts as a failed download and is reported with the request's
                // error text.
                if (www.texture == null)
                {
                    DebugEmpty.LogErrorFormat("CrossPromotion.CoLoadImage({0}) is failed! - {1}", url, www.error);
                    if (onFailed != null)
                    {
                        onFailed(www.error);
                    }
                }
                else
                {
                    DebugEmpty.LogFormat("CrossPromotion.CoLoadImage({0}) is success", url);
                    // NOTE: 세이브 해둠~~
                    SaveImage(www.bytes, url);

                    this.m_texCrossItem = www.texture;
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                }
            }
        }

        public IEnumerator CoLoadSavedImage(string szUrl)
        {
            // Every early exit leaves m_texCrossItem null, which CoLoadImage reads as a cache
            // miss.
            this.m_texCrossItem = null;

            if (string.IsNullOrEmpty(szUrl))
            {
                yield break;
            }

            string szImageName = szUrl.GetFileNameFromUrl();
            string szPath = GetImageSavePath(szImageName);

            // Only SaveImage creates this folder, so it does not exist until a first download has
            // been saved.
            if (Directory.Exists(Path.GetDirectoryName(szPath)) == false)
            {
                DebugEmpty.LogFormat("CrossPromotion.CoLoadSavedImage({0}) is failed! path({1}) is not exist", szUrl, szPath);
                yield break;
            }

            if (File.Exists(szPath) == false)
            {
                DebugEmpty.LogFormat("CrossPromotion.CoLoadSavedImage({0}) is failed! file({1}) is not exist", szUrl, szPath);
                yield break;
            }

            using (WWW www = new WWW("file://" + szPath))
            {
                yield return www;
                while (www.isDone == false)
                {
                    yield return null;
                }

                if (www.texture == null)
                {
                    DebugEmpty.LogErrorFormat("CrossPromotion.CoLoadSavedImage({0}) is failed! - {1}", szUrl, www.error);
                }
                else
                {
                    DebugEmpty.LogFormat("CrossPromotion.CoLoadSavedImage({0}) is success - {1}", szUrl, szPath);
                    this.m_texCrossItem = www.texture;
                }
            }
        }

        public static void SaveImage(byte[] bytesImage, string url)
        {
            // Null or empty bytes, or an empty URL, write nothing.
            if (bytesImage == null || bytesImage.Length <= 0)
            {
                return;
            }

            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            string szImageName = url.GetFileNameFromUrl();
            string szPath = GetImageSavePath(szImageName);
            string szDirectory = Path.GetDirectoryName(szPath);
            // The folder is created outside the try block, so an exception from CreateDirectory
            // reaches the caller instead of being logged.
            if(Directory.Exists(szDirectory) == false)
            {
                Directory.CreateDirectory(szDirectory);
            }

            try
            {
                // WriteAllBytes replaces any file already saved under the same name; write errors
                // are logged and not rethrown.
                File.WriteAllBytes(szPath, bytesImage);
                DebugEmpty.LogFormat("CrossPromotion.SaveImage({0}) is success.", url);
            }
            catch(Exception e)
            {
                DebugEmpty.LogErrorFormat("CrossPromotion.SaveImage({0}) is failed! path = {1}, error = {2}", url, szPath, e.Message);
            }
        }

        // RUNTIME_METHODS
        //-------------------------------------------------------
        public void OnClickCrossLink()
        {
            // Builds the link from the current item, this component's campaign source and medium,
            // and the running app's identifier, then logs the click for that item.
            Application.OpenURL(m_currentCrossItem.GetReferrerUrl(this.m_szCampaignSource, this.m_szCampaignMedium,
                                                                  Application.identifier)
                                                                 );
            CrossPromotion.LogClickCross(this.m_currentCrossItem);
        }

        //-------------------------------------------------------
        void OnEnable()
        {
            // Initialize runs again on every enable, so reopening the screen can pick a different
            // random item.
            this.Initialize();
        }
    }
}
