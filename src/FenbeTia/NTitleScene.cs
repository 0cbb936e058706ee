/*
 * Drives the title screen. Awake shows the loading indicator, hides the start button and waits for
 * user initialization. Once that succeeds, loading hides, the button appears and the screen
 * watches the shared isLoadingPlayScene value. A click shows the prologue prefab the first time;
 * otherwise it calls Play, which starts the async load of the "play" scene once and sets the
 * shared value, switching the UI to the play-loading indicator. Start logs the title funnel, plays
 * title music, logs into the SDK and runs a coroutine that opens the data warning dialog once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ObvaTro;
using Syleto.Obnenor;

namespace FenbeTia
{
    public class NTitleScene : MonoBehaviour
    {
        /// <summary>
        /// Stored preference flags. Play sets the prologue flag and CoShowWarning sets the warning
        /// flag after opening the dialog, so each is shown only while its stored flag is still
        /// false.
        /// </summary>
        static PrefsBool m_bPrologue = new PrefsBool("PREFS_PROLOGUE", false);
        static PrefsBool m_bDataWarning = new PrefsBool("PREFS_DATA_WARNING", false);

        /// <summary>
        /// Static, so it is shared by every title-screen instance. Play reads it to refuse a second
        /// scene load.
        /// </summary>
        public static EventEx.Value<bool> isLoadingPlayScene = new EventEx.Value<bool>();

        [SerializeField]
        private GameObject  m_objStartButton;
        [SerializeField]
        private GameObject  m_objLoading;
        [SerializeField]
        private GameObject  m_objLoadingPlay;
        [SerializeField]
        private UIDialogOk  m_uiDialogDataWarn;

        private void SetLoading(bool argLoading)
        {
            m_objLoading.SafeSetActive(argLoading);
            m_objStartButton.SafeSetActive(!argLoading);
        }

        public static void Play()
        {
            // Guards against repeated clicks or prologue callbacks starting a second async load of
            // the same scene.
            if (isLoadingPlayScene.value) return;

            m_bPrologue.Value = true;
            SceneManager.LoadSceneAsync("play");
            isLoadingPlayScene.value = true;
        }

        public void OnClick ()
        {
            NLogManager.LogFunnel(FUNNEL.TOUCH_START);
            // While the prologue has not been seen, it is instantiated under this object and Play
            // is not called here. If the prefab fails to load, the click falls through to Play.
            if (m_bPrologue == false)
            {
                UIPrologue uiPrefab = Resources.Load<UIPrologue>("prefabs/Prologue");
                if (uiPrefab != null)
                {
                    Instantiate(uiPrefab, transform);
                    return;
                }
            }
            Play();
        }
        private void OnUserInitialized(bool argSuccess)
        {
            if (!argSuccess)
            {
                return;
            }
            SetLoading(false);
            isLoadingPlayScene.AddObserver(OnLoadingPlayScene, false);
        }
		/// <summary>
		/// Stops on a failed init. An invalid build or failed client version check is logged and
		/// leaves the loading indicator up with the start button hidden. Only a passing version
		/// check reveals the button.
		/// </summary>
		private void OnFirebaseConfigInit(bool argSuccess)
		{
            if (!argSuccess)
            {
                return;
            }

			if ( FirebaseConfig.IsInvalidBuild(true) )
			{
				NLogManager.LogInvaildBuild();
				return;
			}
            
            if (FirebaseConfig.CheckClientVersion())
            {
                SetLoading(false);
                isLoadingPlayScene.AddObserver(OnLoadingPlayScene, false);
            }
            else
            {
                NLogManager.LogClientVersionFailed(Application.version);
            }
		}

        private void OnLoadingPlayScene(bool argLoading)
        {
            if (argLoading)
            {
                m_objStartButton.SafeSetActive(false);
                m_objLoadingPlay.SafeSetActive(true);
            }
        }

        /// <summary>
        /// Detaches from the static events so they do not call back into this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            FirebaseConfig.isInitialized.DelObserver(OnFirebaseConfigInit);
            isLoadingPlayScene.DelObserver(OnLoadingPlayScene);

            NUserManager.isInitialized.DelObserver(OnUserInitialized);
		}

		/// <summary>
		/// The loading state is set before the observer is added, so the start button stays hidden
		/// until user initialization succeeds.
		/// </summary>
		private void Awake()
		{
			m_objLoadingPlay.SafeSetActive(false);
			SetLoading( true );

			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
		}

        void Start()
        {
	        NLogManager.LogFunnel(FUNNEL.TITLE_SCREEN);
	        NSoundManager.ReqPlayMusic("BGM_Title");
	        ObnenorSDKManager.LogIn();
	        StartCoroutine(CoShowWarning());
        }

        /// <summary>
        /// Waits for the end of the first frame and skips everything if the warning was already
        /// shown. It then polls each frame until the user is initialized. The flag is set only
        /// after Open, so a missing dialog leaves it unset.
        /// </summary>
        System.Collections.IEnumerator CoShowWarning()
        {
            yield return new WaitForEndOfFrame();

            if (m_bDataWarning.Value)
            {
                yield break;
            }

            while(!NUserManager.isInitialized.value)
            {
                yield return null;
            }

            if (m_uiDialogDataWarn == null)
            {
                yield break;
            }

            m_uiDialogDataWarn.Open();
            m_bDataWarning.Value = true;
        }
    }
}
