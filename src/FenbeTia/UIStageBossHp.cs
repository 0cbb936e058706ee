/*
 * Shows one boss's name and an HP slider at a time. A boss spawn binds that boss, fills the slider
 * from its max HP and shows the root. HP change events move the slider only for the bound boss,
 * and a stage exit unbinds the boss and hides the root.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIStageBossHp : MonoBehaviour
    {
        [SerializeField] private GameObject  m_objRoot;
        [SerializeField] private Text        m_txtBossName;
        [SerializeField] private Slider      m_sliderProress;

        private NUnitEnemyBoss m_unitBoss;

        // Events ------------------------
        /// <summary> Param[1] IStageData </summary>
        private void OnExitStage(IStageData argStage)
        {
            m_unitBoss = null;
            m_objRoot.SafeSetActive(false);
        }

        private void OnBossSpawned(NUnitEnemyBoss argUnitBoss)
        {
            // A repeated spawn event for the bound boss is ignored, so the bar isn't reset.
            if (argUnitBoss == null || argUnitBoss == m_unitBoss)
                return;

            m_unitBoss = argUnitBoss;
            // Reuses the HP handler to set the slider's maximum to the boss's MaxHp and its value
            // to its current Hp. The diff argument isn't read.
            OnUnitHpChanged(argUnitBoss, argUnitBoss.GetStatusValue(StatusType.MaxHp), 0f);
            m_objRoot.SafeSetActive(true);

            if (m_txtBossName != null)
            {
                // The name falls back to "BOSS" when the boss has no unit data.
                string bossName = (argUnitBoss.unitData != null) ? argUnitBoss.unitData.Name : "BOSS";
                m_txtBossName.SetLocalizedText(bossName);
            }
        }

        private void OnUnitHpChanged(NUnitObject argUnitObject, float argMaxHp, float argDiff)
        {
            // HP events arrive for every unit, and only the bound boss moves the slider.
            if (argUnitObject != m_unitBoss)
                return;

            if (m_sliderProress != null)
            {
                m_sliderProress.maxValue = argMaxHp;
                m_sliderProress.value = argUnitObject.Hp;
            }
        }

        private void OnDestroy()
        {
            NGameController.onExitStage.Delete(OnExitStage);
            NUnitEnemyBoss.onBossSpawned.Delete(OnBossSpawned);
            NUnitObject.onHpChanged.Delete(OnUnitHpChanged);
        }

        // Unity Callbacks ------------------------
        private void Start()
        {
            NGameController.onExitStage.Add(OnExitStage);
            NUnitEnemyBoss.onBossSpawned.Add(OnBossSpawned);
            NUnitObject.onHpChanged.Add(OnUnitHpChanged);

            // The bar starts hidden with no boss bound, the same state as after a stage exit.
            OnExitStage(null);
        }
    }

}
