/*
 * A title and loading overlay. At start it opens with its music and the loading object only when
 * the scene state is None. It closes silently once the play scene reports ready, and it logs a
 * funnel step at each of these points. Each Open loads a random title sprite from Resources, and
 * each close path clears the image and unloads that sprite. The cloud save and load handlers
 * switch between the backup and restore panels before opening.
 */
using ObvaTro;

using ObvaTro.CloudOnce;


using UnityEngine;

using UnityEngine.UI;


namespace FenbeTia
{
	public class UITitle : UIPopupBase
	{
		#region UnityObject
		[SerializeField]
		private Image m_imgTitle;

		[SerializeField]
		string[] m_szSprites;

		[SerializeField]
		GameObject m_objLoading;

		[SerializeField]
		GameObject m_objCloudBackup;

		[SerializeField]
		GameObject m_objCloudRestore;


		Sprite m_spriteTitle;
		#endregion // UnityObject


		#region Field
		[SerializeField]
		string m_szBGM = string.Empty;
		#endregion // Field

		#region Methods
		public override void Open(ObvaTro.EventEx.On onClose = null)
		{
			if (m_imgTitle != null)
			{
				// If the random load fails, the image keeps its previous sprite and nothing is
				// held for unloading.
				m_spriteTitle = Resources.Load<Sprite>(m_szSprites.PickRandomElement());
				if (m_spriteTitle != null)
				{
					m_imgTitle.sprite = m_spriteTitle;
				}
			}
			base.Open(onClose);
		}

		public override void Close()
		{
			base.Close();

			// The sprite is detached from the image before UnloadAsset, so the image no longer
			// refers to the unloaded asset.
			if (m_spriteTitle != null)
			{
				if (m_imgTitle != null)
				{
					m_imgTitle.sprite = null;
				}

				Resources.UnloadAsset(m_spriteTitle);
				m_spriteTitle = null;
			}
		}

		public override void CloseSilently()
		{
			base.CloseSilently();

			if (m_spriteTitle != null)
			{
				if (m_imgTitle != null)
				{
					m_imgTitle.sprite = null;
				}

				Resources.UnloadAsset(m_spriteTitle);
				m_spriteTitle = null;
			}
		}

		private void OnSceneReady()
		{
			CloseSilently();

			NLogManager.LogFunnel(FUNNEL.READY_PLAY_SCENE);
		}

		private void OnCloudSaveRequested()
		{
			m_objCloudBackup.SafeSetActive(true);
			m_objCloudRestore.SafeSetActive(false);
			m_objLoading.SafeSetActive(false);

			Open();
		}

		private void OnCloudLoadRequested()
		{
			m_objCloudBackup.SafeSetActive(false);
			m_objCloudRestore.SafeSetActive(true);
			m_objLoading.SafeSetActive(false);

			Open();
		}

		/// <summary>
		/// Success and failure are handled the same way: the overlay is hidden.
		/// </summary>
		private void OnCloudSaveComplete(bool argSuccess)
		{
			CloseSilently();
		}

		private void OnCloudLoadComplete(bool argSuccess)
		{
			CloseSilently();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			PlayScene.onSceneReady.Delete(OnSceneReady);
		}

		// Use this for initialization
		void Start()
		{
			if (PlayScene.sceneState == SceneState.None)
			{
				NSoundManager.ReqPlayMusic(m_szBGM);
				m_objCloudBackup.SafeSetActive(false);
				m_objCloudRestore.SafeSetActive(false);
				m_objLoading.SafeSetActive(true);
				Open();
			}

			PlayScene.onSceneReady.Add(OnSceneReady);
			NLogManager.LogFunnel(FUNNEL.LOADING_PLAY_SCENE);
		}

		#endregion // Methods
	}
}
