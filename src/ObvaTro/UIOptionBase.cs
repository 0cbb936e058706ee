/*
 * Options popup reached through the static requests of UIPopupGlobal. It shows the sound, music,
 * frame-rate and language settings in its toggles and label by observing those systems from Start,
 * and it removes each of those observers in OnDestroy. The click handlers only change the
 * underlying setting and do not touch the display, which follows through the observers. Start ends
 * by closing silently, so the popup begins hidden once its observers are in place.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace ObvaTro
{
	public class UIOptionBase : UIPopupGlobal<UIOptionBase>
	{
		[SerializeField]
		private	ObjectToggle					m_togSound;

		[SerializeField]
		private	ObjectToggle					m_togMusic;

		[SerializeField]
		private	ObjectToggle					m_togFrame;

		[SerializeField]
		private	Text							m_txtLanguage;

		[SerializeField]
		private	RectTransform					m_rtContents;

		/// <summary>
		/// The two rates the frame toggle switches between; any current rate below the high value
		/// counts as the low setting.
		/// </summary>
		[SerializeField]
		private	int								m_iFrameRateHigh	= 60;

		[SerializeField]
		private	int								m_iFrameRateLow		= 30;

		public override void Open(EventEx.On onClose = null)
		{
			base.Open(onClose);

			if (m_rtContents != null)
			{
				// Each open resets the vertical position of the contents to 0 and keeps x.
				m_rtContents.anchoredPosition = new Vector2(m_rtContents.anchoredPosition.x, 0.0f);
			}
		}

		private	void			OnSound(bool bOn)
		{
			m_togSound.SetToggle(bOn);
		}
		private	void			OnMusic(bool bOn)
		{
			m_togMusic.SetToggle(bOn);
		}

		private	void			OnFrameRate(int iFrameRate)
		{
			// On means below the high rate: with 60 and 30, a rate of 30 or 45 shows on and 60
			// shows off.
			m_togFrame.SetToggle(iFrameRate < m_iFrameRateHigh);
		}

		/// <summary>
		/// Only flips the stored setting; the toggle changes through the OnSound observer added in
		/// Start.
		/// </summary>
		public	void			OnClickSound()
		{
			SoundObjectBase.SetOn(SoundObjectBase.TYPE.SOUNDS, !SoundObjectBase.IsOn(SoundObjectBase.TYPE.SOUNDS));
		}

		public	void			OnClickMusic()
		{
			SoundObjectBase.SetOn(SoundObjectBase.TYPE.MUSIC, !SoundObjectBase.IsOn(SoundObjectBase.TYPE.MUSIC));
		}

		public	void			OnClickSound(bool argOn)
		{
			SoundObjectBase.SetOn(SoundObjectBase.TYPE.SOUNDS, argOn);
		}

		public	void			OnClickMusic(bool argOn)
		{
			SoundObjectBase.SetOn(SoundObjectBase.TYPE.MUSIC, argOn);
		}

		public	virtual void	OnClickSave()
		{
			ObvaTro.CloudOnce.CloudManager.AskSaveCloud();
		}

		public	virtual void	OnClickLoad()
		{
			ObvaTro.CloudOnce.CloudManager.AskLoadCloud();
		}

		public	void			OnClickLanguage()
		{
			UIPopupLanguage.RequestOpen();
		}

		public	void			OnClickRecord()
		{
			CloseSilently();
		}

		public	void			OnClickFrameRate()
		{
			// Any rate below high switches to high, not just the low value: with 60/30, 45 goes to
			// 60, while 60 or more goes to 30.
			int	iCurr	= FrameRateManager.currentFrameRate.Value;
			if (iCurr < m_iFrameRateHigh)
			{
				FrameRateManager.currentFrameRate.Value	= m_iFrameRateHigh;
			}
			else
			{
				FrameRateManager.currentFrameRate.Value	= m_iFrameRateLow;
			}
		}

		public	void			OnClickFrameRate(bool argHigh)
		{
			if (argHigh)
			{
				FrameRateManager.currentFrameRate.Value	= m_iFrameRateHigh;
			}
			else
			{
				FrameRateManager.currentFrameRate.Value	= m_iFrameRateLow;
			}
		}

		public	virtual void	OnClickCoupon()
		{
			CloseSilently();
		}

		private	void			OnChangedLanguage(StringLocalizer.LANGUAGE newLanguage)
		{
			if (m_txtLanguage != null)
			{
				m_txtLanguage.text	= StringLocalizer.GetLanguageName(newLanguage);
			}
		}

		/// <summary>
		/// Undoes each registration made in Start, pair by pair.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			SoundObjectBase.DelObserver(SoundObjectBase.TYPE.SOUNDS, OnSound);
			SoundObjectBase.DelObserver(SoundObjectBase.TYPE.MUSIC, OnMusic);
			FrameRateManager.currentFrameRate.Unsubscribe(OnFrameRate);
			StringLocalizer.onLanguage.Delete(OnChangedLanguage);
		}

		protected override void Awake()
		{
			base.Awake();
		}

		protected virtual void Start()
		{
			// Sets the toggles once from the current state before the observers are added.
			OnSound(SoundObjectBase.IsOn(SoundObjectBase.TYPE.SOUNDS));
			OnMusic(SoundObjectBase.IsOn(SoundObjectBase.TYPE.MUSIC));

			SoundObjectBase.AddObserver(SoundObjectBase.TYPE.SOUNDS, OnSound);
			SoundObjectBase.AddObserver(SoundObjectBase.TYPE.MUSIC, OnMusic);
			FrameRateManager.currentFrameRate.Subscribe(OnFrameRate, true);
			StringLocalizer.onLanguage.Add(OnChangedLanguage);
			// Called directly after registering, so the label shows the current language without
			// waiting for a change.
			OnChangedLanguage(StringLocalizer.currentLanguage);

			CloseSilently();
		}

		private void Update()
		{
		}
	}
}
