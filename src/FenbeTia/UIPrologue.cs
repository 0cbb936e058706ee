/*
 * Plays the prologue as a chain of UIProloguePage pages, where each page starts the next through
 * NextPage when it finishes. When the chain ends, the prologue either destroys itself or starts
 * the title scene. The skip button jumps straight to that finish.
 */
using ObvaTro;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenbeTia {
	public class UIPrologue : MonoBehaviour {
		[SerializeField]
		private UIProloguePage[] m_pages = null;

		[SerializeField]
		private GameObject m_objSkipButton = null;

		[SerializeField]
		private GameObject m_objLoadingPlay = null;

		private int m_iPageIndex = -1;

		public void Play() {
			// Index -1 means no page is current yet, so the first NextPage starts page 0.
			m_iPageIndex = -1;

			if(m_pages != null) {
				int a_iLength = m_pages.Length;
				for(int i = 0; i < a_iLength; i++) {
					if(m_pages[i] == null) {
						continue;
					}
					m_pages[i].Stop();
				}
			}

			NextPage();
		}

		public void NextPage() {
			UIProloguePage a_current = m_pages.SafeGetAt(m_iPageIndex);
			if(a_current != null) {
				a_current.Stop();
			}

			// Once the index passes the last page, no next page is found and the prologue
			// finishes.
			UIProloguePage a_next = m_pages.SafeGetAt(++m_iPageIndex);
			if(a_next != null) {
				a_next.Play(NextPage);
			} else {
				FinishPrologue();
			}
		}

		private void FinishPrologue() {
			// In scenes with a build index above 0, the prologue only removes itself. In build
			// index 0, it starts the title flow.
			if(SceneManager.GetActiveScene().buildIndex > 0) {
				Destroy(gameObject);
			} else {
				NTitleScene.Play();
			}
		}

		public void OnClickSkip() {
			FinishPrologue();
		}

		private void OnLoadingPlayScene(bool argLoading) {
			// Only in build index 0 does the skip button give way to a loading marker while the
			// play scene loads.
			if(SceneManager.GetActiveScene().buildIndex > 0) {
				m_objSkipButton.SafeSetActive(true);
				m_objLoadingPlay.SafeSetActive(false);
			} else {
				m_objSkipButton.SafeSetActive(argLoading == false);
				m_objLoadingPlay.SafeSetActive(argLoading);
			}
		}

		private void OnDestroy() {
			NTitleScene.isLoadingPlayScene.DelObserver(OnLoadingPlayScene);
		}

		private void Start () {
			NTitleScene.isLoadingPlayScene.AddObserver(OnLoadingPlayScene, true);
			Play();
		}
		
	}
}
