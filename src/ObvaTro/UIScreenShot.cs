/*
 * Captures the screen into a texture, shows it in a panel, and lets the player save it to the
 * Android gallery, share it, or dismiss it. UIHndScreenShot bundles the panel's serialized
 * references and layout. UIScreenShot drives the flow: opening hides the listed objects, deletes
 * old PNGs, and captures at the end of the frame, then shows the panel with the objects restored.
 * Save and share both read m_texCapture and finish through OnClickCancel, which destroys it, so
 * each capture serves one action.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObvaTro
{
    [Serializable]
    public struct UIHndScreenShot
    {
        [SerializeField] GameObject     m_objScreenShot;
        [SerializeField] Image          m_imgScreenShot;
        [SerializeField] Image          m_imgFrame;
        [SerializeField] Vector2        m_pivot;
        [SerializeField] float          m_fFrameSize;
        [SerializeField] RectTransform  m_transBG;
        [SerializeField] Button         m_btnSave;
        [SerializeField] Button         m_btnShare;
        [SerializeField] Button         m_btnCancel;
        [SerializeField] GameObject[]   m_arrHideObjects;

        /// <summary>
        /// Uses activeSelf, so the panel counts as open even while an inactive parent hides it.
        /// </summary>
        public bool isOpenedScreenShot
        {
            get
            {
                if (m_objScreenShot != null) {
                    return m_objScreenShot.activeSelf;
                }
                return false;
            }
        }

        public void ShowScreenShot(bool bShow)
        {
            if (m_objScreenShot != null) {
                m_objScreenShot.SetActive (bShow);
            }
        }

        public void SetCaptureImage(Texture2D texture2D)
        {
            if (texture2D == null) {
                return;
            }
            Vector2 v2FrameSize = Vector2.zero;
            if (m_imgScreenShot != null) {
                // The sprite covers the whole texture, and SetNativeSize sizes the image to the
                // texture's pixel size.
                m_imgScreenShot.sprite = Sprite.Create (texture2D, new Rect (0, 0, texture2D.width, texture2D.height), m_pivot);
                m_imgScreenShot.SetNativeSize ();
            }

            if (m_imgFrame != null && m_transBG != null) {
                // The frame follows the background rect scaled by m_fFrameSize; a 1080 by 1920
                // background with 1.05 gives 1134 by 2016.
                v2FrameSize = new Vector2 (m_transBG.rect.width, m_transBG.rect.height) * m_fFrameSize;
                m_imgFrame.rectTransform.sizeDelta = v2FrameSize;
            }

        }

        public void OpenScreenShot(Texture2D texture2D)
        {
            ShowScreenShot (true);
            SetCaptureImage (texture2D);
            ShowHideObjects (true);
        }

        public void ShowHideObjects(bool bShow)
        {
            if (m_arrHideObjects != null) {
                for (int i = 0; i < m_arrHideObjects.Length; ++i) {
                    if( m_arrHideObjects[i] == null) {
                        continue;
                    }
                    m_arrHideObjects [i].SetActive (bShow);
                }
            }
        }

        public void ShowSaveButton(bool bShow)
        {
            if (m_btnSave != null) {
                m_btnSave.gameObject.SetActive (bShow);
            }
        }
        public void Initialize(UnityAction onClickSave, UnityAction onClickShare, UnityAction onClickCancel)
        {
            if (m_btnSave != null) {
                // Clearing first keeps repeated Initialize calls from stacking listeners; only
                // listeners added from code are removed, not persistent ones set in the inspector.
                m_btnSave.onClick.RemoveAllListeners ();
                if (onClickSave != null) {
                    m_btnSave.onClick.AddListener (onClickSave);
                }
            }

            if (m_btnShare != null) {
                m_btnShare.onClick.RemoveAllListeners ();
                if (onClickShare != null) {
                    m_btnShare.onClick.AddListener (onClickShare);
                }
            }

            if (m_btnCancel != null) {
                m_btnCancel.onClick.RemoveAllListeners ();
                if (onClickCancel != null) {
                    m_btnCancel.onClick.AddListener (onClickCancel);
                }
            }
        }
    }

    public class UIScreenShot : MonoBehaviour {

        [SerializeField] UIHndScreenShot m_uiHandle = default;

        Texture2D m_texCapture;

        Coroutine m_coCapture = null;


        /// <summary>
        /// The $ signs are Java's separator for nested classes, naming MediaStore.Images.Media for
        /// the Android bridge.
        /// </summary>
        const string MediaStoreImagesMediaClass = "android.provider.MediaStore$Images$Media";


        public void OpenScreenShot()
        {
            // Hidden before the capture so they do not appear in the image; the capture callback
            // shows them again.
            m_uiHandle.ShowHideObjects (false);
            CaptureScreenShot(() => {
                m_uiHandle.OpenScreenShot(m_texCapture);
            });
            // Runs at once, before the capture coroutine resumes, and deletes every PNG in
            // persistentDataPath, not only earlier screenshots.
            ClearSavedScreenShots();
        }

        public void ToggleScreenShot()
        {
            if (m_uiHandle.isOpenedScreenShot) {
                m_uiHandle.ShowScreenShot (false);
            } else {
                OpenScreenShot ();
            }
        }

        void CaptureScreenShot(EventEx.On onCaptureComplete)
        {
            // Stopping a pending capture means only the newest request writes m_texCapture and
            // runs its callback.
            if (m_coCapture != null) {
                StopCoroutine (m_coCapture);
                m_coCapture = null;
            }
            m_coCapture = StartCoroutine (CoCaptureScreen(onCaptureComplete));
        }

        void ClearScreenShot()
        {
            if (m_texCapture != null) {
                // Textures are native objects, so Destroy is what frees them; nulling the field
                // alone would not.
                Destroy (m_texCapture);
                m_texCapture = null;
            }
        }

        void ClearSavedScreenShots()
        {
            string szPath = Application.persistentDataPath;
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo (szPath);
            System.IO.FileInfo[] arrPngFiles = dirInfo.GetFiles ("*.png");

            if (arrPngFiles != null) {
                for (int i = 0; i < arrPngFiles.Length; ++i) {
                    if (arrPngFiles [i] == null) {
                        continue;
                    }
                    System.IO.File.Delete (arrPngFiles [i].FullName);
                }
            }
        }

        // Call this from the Button's OnClick
        public void OnClickSave ()
        {
            // Save must run before cancel, because cancel destroys the texture that the save
            // reads; the gallery insert is synchronous, so the texture is not needed afterwards.
            SaveScreenShotToGallery ();
            OnClickCancel ();
        }
        public void OnClickShare()
        {
            // The PNG is written synchronously before OnClickCancel destroys the texture, and the
            // coroutine keeps only the path. With no texture the path is empty, so the wait finds
            // no file and gives up.
            string szSavePath = SaveScreenShot ();
            StartCoroutine (DelayedShare_Image (szSavePath));
            OnClickCancel ();
        }
        public void OnClickCancel()
        {
            ClearScreenShot ();
            m_uiHandle.ShowScreenShot (false);
        }

        void Start () {
            m_uiHandle.Initialize (OnClickSave, OnClickShare, OnClickCancel);
        }

        IEnumerator CoCaptureScreen(EventEx.On onCaptureComplete)
        {
            ClearScreenShot ();
            // Capturing after WaitForEndOfFrame takes the fully rendered frame; the factor 1 keeps
            // native resolution.
            yield return new WaitForEndOfFrame ();
            m_texCapture = ScreenCapture.CaptureScreenshotAsTexture (1);
            if (onCaptureComplete != null) {
                onCaptureComplete();
            }
        }

        public static string GetSavePath()
        {
            // Files go straight into persistentDataPath, which is the folder ClearSavedScreenShots
            // empties of PNGs.
            return Application.persistentDataPath + "/" + GetSaveName () + "_screenshot.png";
        }

        public static string GetSaveName()
        {
            // Names have one-second resolution, so two shares within the same second write the
            // same path and the later one replaces the earlier file.
            return System.DateTime.Now.ToString ("yyyy-MM-dd_HH-mm-ss") + "_screenshot";
        }

        string SaveScreenShotToGallery()
        {
            string szSavePath = string.Empty;
            // Returns an empty string when there is no capture; otherwise it returns the string
            // that MediaStore's insertImage returns.
            if (m_texCapture != null) {
                szSavePath = SaveImageToGallery (m_texCapture, GetSaveName(), "screenshot");
            }
            return szSavePath;
        }

        string SaveScreenShot()
        {
            string szSavePath = string.Empty;

            if (m_texCapture != null) {
                szSavePath = GetSavePath ();
                System.IO.File.WriteAllBytes (szSavePath, m_texCapture.EncodeToPNG ());
            }
            return szSavePath;
        }

        public static string SaveImageToGallery(Texture2D texture2D, string title, string description)
        {
            // Works through the Android Java bridge: it takes the current activity from
            // UnityPlayer, gets its ContentResolver, and calls insertImage with a Bitmap made from
            // the texture.
            using (AndroidJavaClass ajc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject> ("currentActivity");
                using (AndroidJavaClass mediaStore = new AndroidJavaClass (MediaStoreImagesMediaClass)) {
                    using (AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject> ("getContentResolver")) {
                        AndroidJavaObject androidBitmap = Texture2DToAndroidBitmap (texture2D);
                        return mediaStore.CallStatic<string> ("insertImage", contentResolver, androidBitmap, title, description);
                    }
                }
            }
        }

        public static AndroidJavaObject Texture2DToAndroidBitmap(Texture2D texture2D)
        {
            // The texture is PNG-encoded on the C# side, and BitmapFactory decodes it from offset
            // 0 over the full byte length into an Android Bitmap.
            byte[] encodedTexture = texture2D.EncodeToPNG();
            using (AndroidJavaClass bf = new AndroidJavaClass ("android.graphics.BitmapFactory")) {
                return bf.CallStatic<AndroidJavaObject> ("decodeByteArray", encodedTexture, 0, encodedTexture.Length);
            }
        }

        IEnumerator DelayedShare_Image(string screenShotPath)
        {
            var wait = new WaitForSeconds(0.05f);
            // Polls every 0.05 s of scaled time for at most 3 s, about 60 checks, and stops
            // without sharing if the file never appears.
            float fExitTime = Time.time + 3.00f;
            while(!System.IO.File.Exists(screenShotPath))
            {
                if (Time.time > fExitTime) {
                    yield break;
                }
                yield return wait;
            }
            NativeShare_Image (screenShotPath);
        }

        void NativeShare_Image(string screenShotPath)
        {
        }
    }
}
