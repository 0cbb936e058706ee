/*
 * Implements tab buttons that share one selected value for each pair of generic types. Clicking a
 * tab whose value differs from the current selection writes it into the static selectedTab and
 * plays an open sound. Every tab observes selectedTab from Start and shows its selection object
 * when the value equals its own. The group subclass also stays shown while the selected value is
 * one of its group values.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ObvaTro
{
	[RequireComponent(typeof(Button))]
	public class UIButtonTab<T, TValue> : MonoBehaviour where T : UIButtonTab<T, TValue>
	{
		// EVENT: CALLBACK
		//-------------------------------------------------------
		public static EventEx.Value<TValue> selectedTab = new EventEx.Value<TValue>();

		// PUBLIC: MEMBER_VARIABLES
		//-------------------------------------------------------
		[SerializeField]
		protected GameObject		m_objSelected;

		[Header("SOUND")]
		[SerializeField]
		protected SoundObject		m_soundObject;
		[SerializeField]
		protected AudioClip			m_audioSound;

		[SerializeField]
		protected TValue			m_tabValue;
		[SerializeField]
		bool						m_bPlayDefaultSound = true;

		// PUBLIC: METHODS
		//-------------------------------------------------------
		protected virtual void PlaySound(AudioClip argClip)
		{
			// Prefers the local sound object, then the SoundManager singleton if it exists;
			// otherwise nothing plays.
			if (m_soundObject != null)
			{
				m_soundObject.PlayOnce(argClip);
			}
			else if (MonoSingleton<SoundManager>.IsInstantiated)
			{
				MonoSingleton<SoundManager>.Instance.PlayEffect(argClip);
			}
		}

		protected virtual void PlaySoundOpen()
		{
			if (m_audioSound != null)
			{
				this.PlaySound(m_audioSound);
			}
			else if (m_bPlayDefaultSound && MonoSingleton<SoundManager>.IsInstantiated)
			{
				MonoSingleton<SoundManager>.Instance.PlayEffectOpen();
			}
		}

		// CALLBACK_METHODS
		//-------------------------------------------------------
		public virtual void OnClick()
		{
			// Clicking the tab that is already selected returns here, so no sound plays and the
			// selection is not written again.
			if (selectedTab.value.Equals(m_tabValue))
			{
				return;
			}

			selectedTab.value = this.m_tabValue;

			this.PlaySoundOpen();
		}

		// EVENTS
		//-------------------------------------------------------
		protected virtual void OnSelectedTab(TValue argValue)
		{
			this.m_objSelected.SafeSetActive(argValue.Equals(this.m_tabValue));
		}

		// RUNTIME_METHODS
		//-------------------------------------------------------
		protected virtual void OnDestroy()
        {
			// Removing the observer stops the static value from calling back into a destroyed tab.
			UIButtonTab<T, TValue>.selectedTab.DelObserver(this.OnSelectedTab);
        }

    	protected virtual void Start()
		{
			Button button = this.GetComponent<Button>();
			if (button != null)
			{
				button.AddListnerOnClick(this.OnClick, true);
			}

			UIButtonTab<T, TValue>.selectedTab.AddObserver(this.OnSelectedTab, true);
		}
	}

	public class UIButtonTabGroup<T, TValue> : UIButtonTab<T, TValue> where T : UIButtonTabGroup<T, TValue>
	{
		[SerializeField]
		protected TValue[]				m_tabGroup;

		//-------------------------------------------------------
		protected override void		OnSelectedTab(TValue argValue)
		{
			// Group membership is checked first; a value outside the group falls back to the plain
			// equality check.
			bool bContainGroup = this.m_tabGroup.SafeContains(argValue);
			if (bContainGroup)
			{
				this.m_objSelected.SafeSetActive(true);
			}
			else
			{
				base.OnSelectedTab(argValue);
			}
		}
	}
}
