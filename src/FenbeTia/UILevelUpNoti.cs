/*
 * Three popups announce level changes: one follows NUserManager.archerLevel, one castleLevel, and
 * one onPlayerLevelUpRewarded. Each registers its handler in Start and closes itself silently. On
 * each event, the handler fills its texts, restarts the popup with CloseSilently then Open, and
 * starts the auto-close. Each plays its configured sound solo on opening and removes its handler
 * in OnDestroy.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    /// <summary>
    /// 아처 레벨업 알림
    /// </summary>
    public class UILevelUpNotiArcher : UIPopupBase
    {
        /// <summary>
        /// 레벨 텍스트
        /// </summary>
        [SerializeField]
        private Text m_txtLevel = null;
        /// <summary>
        /// 공격력 텍스트
        /// </summary>
        [SerializeField]
        private Text m_txtAttack = null;
        /// <summary>
        /// 사운드
        /// </summary>
        [SerializeField]
        private string m_szOpenAudioSfx = null;
        protected override void PlaySoundOpen()
        {
            NSoundManager.ReqPlayEffectSolo(m_szOpenAudioSfx);
        }

        private void OnArcherLevel(ObvaTro.ObservableType.ObEncInt argLevel)
        {
            // Level changes before the scene reaches SceneReady show nothing.
            if (PlayScene.sceneState < SceneState.SceneReady)
            {
                return;
            }
            int nowLevel = argLevel;
            // Example: reaching level 5 compares attack at level 5 with attack at level 4.
            int prevLevel = nowLevel - 1;

            float maxAttack = 0.0f;
            Unit castleData = NUserManager.archerData;
            if (castleData != null)
            {
                // Current attack comes from the live archer data at the new level; without that
                // data it stays 0.
                maxAttack = castleData.statusData.GetLevelStatus(StatusType.PhysicalDamage, nowLevel, 0.0f);
            }

            float diffAttack = 0.0f;
            // The previous attack comes from the table unit with the previous level's archer ID,
            // at that level. Without such a unit the difference stays 0.
            Unit defaultUnit = Unit.GetTableData(Archer.GetArcherUnitID(prevLevel));
            if (defaultUnit != null)
            {
                diffAttack = maxAttack - defaultUnit.statusData.GetLevelStatus(StatusType.PhysicalDamage, prevLevel, 0.0f);
            }

            m_txtLevel.SetLevelText(nowLevel);
            if (m_txtAttack != null)
            {
                m_txtAttack.text = string.Format(StringLocalizer.GetLocalizedString("TXT_LEVELUP_ATTACK"), maxAttack, diffAttack);
            }
            // Closing silently first lets a new level-up restart the popup and its auto-close even
            // while it is still showing.
            CloseSilently();
            Open();
            StartAutoClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NUserManager.archerLevel.DelObserver(OnArcherLevel);
        }
        private void Start()
        {
            NUserManager.archerLevel.AddObserver(OnArcherLevel, false);
            CloseSilently();
        }
    }

    /// <summary>
    /// 성 레벨업 알림
    /// </summary>
    public class UILevelUpNotiCastle : UIPopupBase
    {
        /// <summary>
        /// 레벨 텍스트
        /// </summary>
        [SerializeField]
        private Text m_txtLevel = null;
        /// <summary>
        /// HP 성장량
        /// </summary>
        [SerializeField]
        private Text m_txtHpGrow = null;
        /// <summary>
        /// MP 성잘량
        /// </summary>
        [SerializeField]
        private Text m_txtMpGrow = null;
        /// <summary>
        /// 사운드
        /// </summary>
        [SerializeField]
        private string m_szOpenAudioSfx = null;

        protected override void PlaySoundOpen()
        {
            NSoundManager.ReqPlayEffectSolo(m_szOpenAudioSfx);
        }

        private void OnCastleLevel(ObvaTro.ObservableType.ObEncInt argLevel)
        {
            if (PlayScene.sceneState < SceneState.SceneReady)
            {
                return;
            }
            int nowLevel = argLevel;
            int prevLevel = nowLevel - 1;

            float prevMaxHp = 0.0f;
            float maxHp = 0.0f;
            float hpdiff = 0.0f;
            Unit castleData = NUserManager.castleData;
            if (castleData != null)
            {
                // HP at both levels comes from the castle data. Without that data, both values and
                // the gain stay 0.
                prevMaxHp = castleData.statusData.GetLevelStatus(StatusType.MaxHp, prevLevel, 0.0f);
                maxHp = castleData.statusData.GetLevelStatus(StatusType.MaxHp, nowLevel, 0.0f);
                hpdiff = maxHp - prevMaxHp;
            }

            // Mana comes from castle settings, not from unit data. Example: 100 at level 3 and 120
            // at level 4 means reaching level 4 shows a gain of 20 and a maximum of 120.
            float maxMp = NCastleSettings.data.statMana.GetStat(nowLevel);
            float prevMaxMp = NCastleSettings.data.statMana.GetStat(prevLevel);
            float mpDiff = maxMp - prevMaxMp;

            m_txtLevel.SetLevelText(nowLevel);
            if (m_txtHpGrow != null)
            {
                // The maximum is truncated to int for display, while the gain is passed as a
                // float.
                m_txtHpGrow.text = string.Format(StringLocalizer.GetLocalizedString("TXT_LEVELUP_HP"), hpdiff, (int)maxHp);
            }
            if (m_txtMpGrow != null)
            {
                m_txtMpGrow.text = string.Format(StringLocalizer.GetLocalizedString("TXT_LEVELUP_MP"), mpDiff, (int)maxMp);
            }
            CloseSilently();
            Open();
            StartAutoClose();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NUserManager.castleLevel.DelObserver(OnCastleLevel);
        }
        private void Start()
        {
            NUserManager.castleLevel.AddObserver(OnCastleLevel, false);
            CloseSilently();
        }
    }
    /// <summary>
    /// 플레이어 레벨업 알림
    /// </summary>
    public class UILevelUpNotiPlayer : UIPopupBase
    {
        /// <summary>
        /// 레벨 텍스트
        /// </summary>
        [SerializeField]
        private Text m_txtLevel = null;
        [SerializeField]
        private UICurrencyAmount m_uiReward = null;
        [SerializeField]
        private UICurrencyAmount m_uiRewardGem = null;
        /// <summary>
        /// 사운드
        /// </summary>
        [SerializeField]
        private string m_szOpenAudioSfx = null;

        protected override void PlaySoundOpen()
        {
            NSoundManager.ReqPlayEffectSolo(m_szOpenAudioSfx);
        }

        /// <summary>
        /// Hides both reward widgets, then waits 0.2 s of real time, which timeScale does not
        /// affect. Next it shows the skill point reward and waits again, then shows the gem reward.
        /// A reward of 0 or less stays hidden, and for skill points its wait is skipped too.
        /// </summary>
        System.Collections.IEnumerator CoRewards(int argSp, int argGem)
        {
            if (m_uiRewardGem != null)
            {
                m_uiRewardGem.gameObject.SetActive(false);
            }
            if (m_uiReward != null)
            {
                m_uiReward.gameObject.SetActive(false);
            }
            yield return new WaitForSecondsRealtime(0.2f);

            if (m_uiReward != null && argSp > 0)
            {
                 m_uiReward.SetAmount(new CurrencyAmount(CURRENCY.SKILL_POINT, argSp));
                m_uiReward.gameObject.SetActive(true);
                yield return new WaitForSecondsRealtime(0.2f);
            }

            if (m_uiRewardGem != null && argGem > 0)
            {
                m_uiRewardGem.SetAmount(new CurrencyAmount(CURRENCY.GEM, argGem));
                m_uiRewardGem.gameObject.SetActive(true);
            }
        }

        private void OnPlayerLevelUpRewarded(int argLevel, int argRewardSp, int argRewardGem)
        {
            // Unlike the other two popups, this one has no scene-state check, and it also logs the
            // level-up.
            m_txtLevel.SetLevelText(argLevel);
            StartCoroutine(CoRewards(argRewardSp, argRewardGem));
            CloseSilently();
            Open();
            StartAutoClose();
            NLogManager.LogPlayerLevelUp(argLevel);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NUserManager.onPlayerLevelUpRewarded.Delete(OnPlayerLevelUpRewarded);
        }
        private void Start()
        {
            NUserManager.onPlayerLevelUpRewarded.Add(OnPlayerLevelUpRewarded);
            CloseSilently();
        }
    }
}
