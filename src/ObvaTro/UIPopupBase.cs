/*
 * Base popup behavior: a root object that is shown and hidden, with open and close sounds, an
 * optional time pause while open, a delayed close that plays the close sound and a UnityEvent
 * before hiding, an optional auto-close timer, and closing on Escape through a UIFocusObject added
 * to the root. vo holds the callback passed to Open and is called whenever a visible popup is
 * hidden by Close or CloseSilently. ReqClose is the common entry point: it takes the delayed path
 * when a close delay is set and the immediate path otherwise. Awake sets the root to this
 * GameObject when none is assigned.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using ObvaTro;

namespace ObvaTro
{
	public class UIPopupBase : CachedMonoBehaviour
	{
		[SerializeField]
		protected GameObject					m_objRoot;

		[Header("SOUND")]
		[SerializeField]
		protected SoundObject					m_soundObject;

		[SerializeField]
		private float							m_fOpenSoundDelay;

		[SerializeField]
		protected AudioClip						m_audioOpen;

		[SerializeField]
		protected AudioClip						m_audioClose;

		[SerializeField]
		private	bool							m_bPlayDefaultSound	= true;

		[Header("PAUSE")]
		[SerializeField]
		private bool							m_bPauseOnOpen;

		/// <summary>
		/// Close callback slot: Open passes its callback to Set, each hiding close calls it, and
		/// OnDestroy deletes all of it.
		/// </summary>
		protected	EventEx.Type				vo;
		private		TimeManager.PauseHandler	m_pauseHandler;

		[Header("CLOSE DELAY")]
		[SerializeField]
		private	float							m_fCloseDelay;

		[SerializeField]
		private	bool							m_bUnscaledDelay		= true;

		[SerializeField]
		private UnityEvent						m_closeAction;
		private	MonoCoroutine					m_coClose;

		[Header("AUTO CLOSE")]
		[SerializeField]
		private	float							m_fAutoCloseDelay;

		private	Coroutine						m_coAutoClose;

		[Header("CLOSE ESC KEY")]
		[SerializeField]
		private	bool							m_bCloseOnEscape	= true;
		private	EventEx.Type					m_uninitCloseOnEscape;

		[SerializeField]
		private	string							m_szName			= string.Empty;
		public	string							popupName
		{
			get
			{
				return m_szName;
			}
		}

		/// <summary>
		/// Visibility is read from the root, which may be a child rather than this GameObject.
		/// </summary>
		public	bool							isOpend
		{
			get
			{
				return m_objRoot.activeSelf;
			}
		}

		public	virtual void					Open()
		{
			Open(null);
		}

		public	virtual void					Open(EventEx.On onClose = null)
		{
			// A pending delayed close is finished at once and without sound, so the popup is not
			// hidden later when that delay would have ended.
			if (m_coClose.IsRunning())
			{
				CloseSilently();
			}

			// onClose goes to vo after that close, and before the check, even when the popup is
			// already open.
			vo.Set(onClose);

			if (isOpend)
			{
				return;
			}

			m_objRoot.SetActive(true);
			PlaySoundOpen();

			if (m_bPauseOnOpen)
			{
				// The pause is taken only when m_bPauseOnOpen is set, while Resume runs on every
				// hiding close and on destroy.
				m_pauseHandler.Pause();
			}
		}


		public	virtual void	Close()
		{
			// Read before the coroutine is stopped: a close that comes from CoCloseDelay has
			// already played the close sound, so it is not played a second time.
			bool	bInClose	= m_coClose.IsRunning();

			m_objRoot.SafeStopCo(ref m_coClose);

			if (!isOpend)
			{
				return;
			}

			m_objRoot.SetActive(false);

			if (!bInClose)
			{
				PlaySoundClose();
			}

			m_pauseHandler.Resume();
			// The callback runs after the pause is released.
			vo.Call();
		}

		public	virtual void	CloseSilently()
		{
			m_objRoot.SafeStopCo(ref m_coClose);

			if (!isOpend)
			{
				return;
			}

			m_objRoot.SetActive(false);
			m_pauseHandler.Resume();
			vo.Call();
		}

		/// <summary>
		/// An explicit clip takes priority; otherwise the shared SoundManager effect plays, but
		/// only when default sounds are on and the manager exists.
		/// </summary>
		protected	virtual void	PlaySoundOpen()
		{
			if (m_audioOpen != null)
			{
				PlaySound(m_audioOpen);
			}
			else if (m_bPlayDefaultSound && MonoSingleton<SoundManager>.IsInstantiated)
			{
				SoundManager.Instance.PlayEffectOpen();
			}
		}

		protected	virtual void	PlaySoundClose()
		{
			if (m_audioClose != null)
			{
				PlaySound(m_audioClose);
			}
			else if (m_bPlayDefaultSound && MonoSingleton<SoundManager>.IsInstantiated)
			{
				SoundManager.Instance.PlayEffectClose();
			}
		}

		protected	virtual void	PlaySound(AudioClip argClip)
		{
			if (m_soundObject != null)
			{
				m_soundObject.PlayOnce(argClip);
			}
			else if (MonoSingleton<SoundManager>.IsInstantiated)
			{
				// The close clip also passes through here, so it is delayed too, but only on the
				// SoundManager path; a SoundObject plays at once.
				if (m_fOpenSoundDelay > 0.0f)
				{
					SoundManager.Instance.PlayEffectDelayed(argClip, m_fOpenSoundDelay);
				}
				else
				{
					SoundManager.Instance.PlayEffect(argClip);
				}
			}
		}

		protected	virtual void	OnDestroy()
		{
			vo.DeleteAll();
			m_pauseHandler.Resume();

			UninitCloseOnEscape();
		}

		protected	virtual void		Awake()
		{
			// Subclasses read m_objRoot only after base.Awake has set this default.
			if (m_objRoot == null)
			{
				m_objRoot = gameObject;
			}

			InitCloseOnEscape();
		}

		private IEnumerator	CoCloseDelay()
		{
			// The sound and m_closeAction fire at the start of the delay; the popup stays visible
			// until the delay ends.
			PlaySoundClose();
			m_closeAction.Invoke();
			IEnumerator coWait = null;
			if (m_bUnscaledDelay)
			{
				coWait = MonoCoroutine.CoWaitForUnscaledSeconds(m_fCloseDelay);
			}
			else
			{
				coWait = MonoCoroutine.CoWaitForSeconds(m_fCloseDelay);
			}

			while (coWait.MoveNext())	yield return null;

			Close();
		}

		public	void			CloseDelay()
		{
			// Unity cannot start a coroutine on an inactive object, so an inactive root closes
			// immediately instead.
			if (m_objRoot.activeInHierarchy)
			{
				m_objRoot.SafeStopCo(ref m_coClose);
				m_objRoot.SafeStartCo(ref m_coClose, CoCloseDelay());
			}
			else
			{
				Close();
			}
		}

		public void 			ReqClose()
		{
			// With m_fCloseDelay at 0.5 the popup hides half a second after the close sound; at 0
			// it closes at once.
			if (m_fCloseDelay > 0.0f)
			{
				CloseDelay();
			}
			else
			{
				Close();
			}
		}

		public void				StopAutoClose()
		{
			if (m_coAutoClose == null)
			{
				return;
			}

			StopCoroutine(m_coAutoClose);
			m_coAutoClose = null;
		}

		public void				StartAutoClose()
		{
			StartAutoClose(m_fAutoCloseDelay);
		}

		public void				StartAutoClose(float argDuartion)
		{
			StopAutoClose();
			// Stopping first means only one auto-close timer is ever pending.
			m_coAutoClose = StartCoroutine(CoCloseAuto(argDuartion));
		}

		private IEnumerator		CoCloseAuto(float fDelay)
		{
			// WaitForSeconds follows Time.timeScale, whereas the close delay uses unscaled time by
			// default.
			yield return new WaitForSeconds(fDelay);
			ReqClose();
		}

		private	void	InitCloseOnEscape()
		{
			if (!m_bCloseOnEscape)
			{
				return;
			}

			if (m_objRoot == null)
			{
				return;
			}

			// The removal is stored so that OnDestroy can detach ReqClose from this component.
			UIFocusObject	uiFocusObject	= m_objRoot.AddComponent<UIFocusObject>();
			uiFocusObject.AddOnEscape(ReqClose);
			m_uninitCloseOnEscape.Add(() => {
				uiFocusObject.RemoveOnEscape(ReqClose);
			});
		}

		private	void	UninitCloseOnEscape()
		{
			m_uninitCloseOnEscape.Call();
		}
	}
}
