/*
 * Plays sound effects in reaction to game events, on top of the base SoundManager, and offers
 * static entry points for music and single effects. Clip names are serialized string fields that
 * can be set per instance. Each private handler ignores its arguments and plays its one clip,
 * loaded from the sound-effect resource category. Start registers OnSceneReady, which subscribes
 * all the handlers once the play scene reports ready, and OnDestroy removes that registration and
 * every handler after the base cleanup. The static request methods go through the singleton
 * instance and do nothing when the relevant sound type is off or no instance exists.
 */
namespace FenbeTia
{
    using System.Collections.Generic;
    using UnityEngine;
    using ObvaTro;
    using static ObvaTro.EventEx;

    /// <summary>
    /// Its handlers call the inherited PlayEffect with clips from its own LoadEffectAudioClip
    /// override.
    /// </summary>
    public class NSoundManager : SoundManager
    {
        /// <summary>
        /// These are clip names, not file paths; each is resolved through NResourceManager in the
        /// sound-effect category.
        /// </summary>
        [SerializeField]
        private string m_szSfxUseMana = "SFX_ManaUse";
        [SerializeField]
        private string m_szSfxBuyProduct = "SFX_Purchase";

        /// <summary>
        /// Header only groups the following fields in the inspector and has no effect at run time.
        /// </summary>
        [Header("UNIT")] [SerializeField]
        private string m_szSfxBuyUnit = "SFX_BattleDraw";
        [SerializeField]
        private string m_szSfxUnitEquip = "SFX_ButtonConfirm";
        [SerializeField]
        private string m_szSfxUnitUnequip = "SFX_ButtonCancle";

        [Header("SKILL")] [SerializeField]
        private string m_szSfxSkillLevelUp = "SFX_AddSpell";

        /// <summary>
        /// Artifact buy and level-up share a default clip. The equip and unequip pairs for units,
        /// artifacts and items also share their defaults until set apart in the inspector.
        /// </summary>
        [Header("ARTIFACT")] [SerializeField]
        private string m_szSfxArtifactLevelUp = "SFX_AddSpell";
        [SerializeField]
        private string m_szSfxArtifactBuy = "SFX_AddSpell";
        [SerializeField]
        private string m_szSfxArtifactEquip = "SFX_ButtonConfirm";
        [SerializeField]
        private string m_szSfxArtifactUnequip = "SFX_ButtonCancle";

        [Header("ITEM")] [SerializeField]
        private string m_szSfxItemUpgrade = "SFX_AddSpell";
        /// <summary>
        /// Played for a failed item upgrade, which NItemManager reports rather than the item
        /// itself.
        /// </summary>
        [SerializeField]
        private string m_szSfxItemUpgradeFailed = "SFX_NoticeTimeLeft";
        [SerializeField]
        private string m_szSfxItemEquip = "SFX_ButtonConfirm";
        [SerializeField]
        private string m_szSfxItemUnequip = "SFX_ButtonCancle";
        [SerializeField]
        private string m_szSfxItemSell = "SFX_Purchase";

        /// <summary>
        /// The conquest stage and storage clips; by default, storage added and storage collected
        /// use the same clip as a shop purchase.
        /// </summary>
        [Header("CONQUEST")]
        [SerializeField]
        private string m_szSfxConquestUpgrade = "SFX_CardUpgrade";
        [SerializeField]
        private string m_szSfxStorageUpgrade = "SFX_AddSpell";
        [SerializeField]
        private string m_szSfxStorageAdded = "SFX_Purchase";
        [SerializeField]
        private string m_szSfxStorageCollect = "SFX_Purchase";

        /// <summary>
        /// Music is loaded from the Audio category and played through the base singleton; nothing
        /// is loaded when music is off or no SoundManager exists.
        /// </summary>
        public static void ReqPlayMusic(string argPath)
        {
            // Checked before the instance check and the load, so a muted setting causes no
            // resource load.
            if (!SoundObject.IsOn(SoundObject.TYPE.MUSIC)) return;
            if (MonoSingleton<SoundManager>.Instance == null) return;

            AudioClip clip = NResourceManager.Load<AudioClip>(ResourceCategoryType.Audio, argPath);

            MonoSingleton<SoundManager>.Instance.PlayMusic(clip);
        }

        /// <summary>
        /// Returns the SoundObject from PlayEffect so callers can keep the playing effect; returns
        /// null when effects are off or there is no instance.
        /// </summary>
        public static SoundObject ReqPlayEffectSolo(string argPath)
        {
            if (!SoundObject.IsOn(SoundObject.TYPE.SOUNDS)) return null;
            if (MonoSingleton<SoundManager>.Instance == null) return null;

            AudioClip clip = NResourceManager.Load<AudioClip>(ResourceCategoryType.AudioSfx, argPath);

            return MonoSingleton<SoundManager>.Instance.PlayEffect(clip);
        }

        /// <summary>
        /// Effect loads in the base class go to the AudioSfx category, the same one
        /// ReqPlayEffectSolo uses.
        /// </summary>
        protected override AudioClip LoadEffectAudioClip(string argPath)
        {
            return NResourceManager.Load<AudioClip>(ResourceCategoryType.AudioSfx, argPath);
        }

        /// <summary>
        /// Plays on every mana use, whatever the amount.
        /// </summary>
        private void OnUseMana(float argAmount)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxUseMana));
        }

        private void OnBuyProduct(NShopData argProduct)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxBuyProduct));
        }

        /// <summary>
        /// The handlers from here down differ only in the clip field they play; their parameter
        /// types just match the events they subscribe to.
        /// </summary>
        private void OnBuyUnit(UserUnit argUserUnti)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxBuyUnit));
        }

        private void OnEquippedNewUnit()
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxUnitEquip));
        }

        private void OnUnequipedUnit()
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxUnitUnequip));
        }

        private void OnUserSkillLevelUp(UserSkill argUserSkill)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxSkillLevelUp));
        }

        private void OnUserArtifactLevelUp(UserArtifact argUserArtifact)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxArtifactLevelUp));
        }

        private void OnUserArtifactBuy(UserArtifact argUserArtifact)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxArtifactBuy));
        }

        private void OnUserArtifactEquipped(UserArtifact argUserArtifact)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxArtifactEquip));
        }

        private void OnUserArtifactUnequipped(UserArtifact argUserArtifact)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxArtifactUnequip));
        }

        private void OnEquipItemUpgrade(UserEquipItem argEquipItem)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxItemUpgrade));
        }

        private void OnEquipItemUpgradeFailed(UserEquipItem argEquipItem)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxItemUpgradeFailed));
        }

        private void OnEquipItemEquipped(UserEquipItem argEquipItem)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxItemEquip));
        }
        
        /// <summary>
        /// Item unequip and sell events pass the item's unique ID string, which is not used here.
        /// </summary>
        private void OnEquipItemUnequipped(string argEquipUniqueID)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxItemUnequip));
        }

        private void OnEquipItemSell(string argEquipUniqueID)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxItemSell));
        }

        private void OnConquestStageUpgrade(UserConquest argConquest)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxConquestUpgrade));
        }

        private void OnStorageUpgarde(UserStorage argStorage)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxStorageUpgrade));
        }

        private void OnStorageAdded(List<CurrencyAmount> argAmounts)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxStorageAdded));
        }

        /// <summary>
        /// The same clip plays whether or not the collection was doubled.
        /// </summary>
        private void OnStorageCollected(List<CurrencyAmount> argAmounts, bool argDouble)
        {
            PlayEffect(LoadEffectAudioClip(m_szSfxStorageCollect));
        }

        /// <summary>
        /// Subscribes every handler when PlayScene reports ready; each Add here has a matching
        /// Delete in OnDestroy.
        /// </summary>
        private void OnSceneReady()
        {
            NHeroManager.onBuyUnit.Add(OnBuyUnit);
            NHeroManager.onEquippedNewUnit.Add(OnEquippedNewUnit);
            NHeroManager.onUnequipedUnit.Add(OnUnequipedUnit);

            UserSkill.onLevelUp.Add(OnUserSkillLevelUp);

            UserArtifact.onLevelUp.Add(OnUserArtifactLevelUp);
            UserArtifact.onBuy.Add(OnUserArtifactBuy);
            NSkillManager.onArtifactEquipped.Add(OnUserArtifactEquipped);
            NSkillManager.onArtifactUnequipped.Add(OnUserArtifactUnequipped);

            UserEquipItem.onUpgrade.Add(OnEquipItemUpgrade);
            NItemManager.onEquipItemUpgradeFailed.Add(OnEquipItemUpgradeFailed);
            NItemManager.onEquipItemEquipped.Add(OnEquipItemEquipped);
            NItemManager.onEquipItemUnequipped.Add(OnEquipItemUnequipped);
            NItemManager.onEquipItemSell.Add(OnEquipItemSell);

            UserConquest.onLevelUp.Add(OnConquestStageUpgrade);
            UserStorage.onLevelUp.Add(OnStorageUpgarde);
            NConquestManager.onConquestStorage.Add(OnStorageAdded);
            NConquestManager.onCollectStorage.Add(OnStorageCollected);

            NUserManager.onUseMana.Add(OnUseMana);
            NShopManager.onBuySuccess.Add(OnBuyProduct);
        }

        /// <summary>
        /// Runs the base cleanup first, then removes the scene-ready registration and every handler
        /// added in OnSceneReady, so the events stop calling into this component once it is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            PlayScene.onSceneReady.Delete(OnSceneReady);

            NHeroManager.onBuyUnit.Delete(OnBuyUnit);
            NHeroManager.onEquippedNewUnit.Delete(OnEquippedNewUnit);
            NHeroManager.onUnequipedUnit.Delete(OnUnequipedUnit);

            UserSkill.onLevelUp.Delete(OnUserSkillLevelUp);

            UserArtifact.onLevelUp.Delete(OnUserArtifactLevelUp);
            UserArtifact.onBuy.Delete(OnUserArtifactBuy);
            NSkillManager.onArtifactEquipped.Delete(OnUserArtifactEquipped);
            NSkillManager.onArtifactUnequipped.Delete(OnUserArtifactUnequipped);

            UserEquipItem.onUpgrade.Delete(OnEquipItemUpgrade);
            NItemManager.onEquipItemUpgradeFailed.Delete(OnEquipItemUpgradeFailed);
            NItemManager.onEquipItemEquipped.Delete(OnEquipItemEquipped);
            NItemManager.onEquipItemUnequipped.Delete(OnEquipItemUnequipped);
            NItemManager.onEquipItemSell.Delete(OnEquipItemSell);

            UserConquest.onLevelUp.Delete(OnConquestStageUpgrade);
            UserStorage.onLevelUp.Delete(OnStorageUpgarde);
            NConquestManager.onConquestStorage.Delete(OnStorageAdded);
            NConquestManager.onCollectStorage.Delete(OnStorageCollected);

            NUserManager.onUseMana.Delete(OnUseMana);
            NShopManager.onBuySuccess.Delete(OnBuyProduct);
        }

        /// <summary>
        /// The base start runs first; handler subscription waits for OnSceneReady.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            PlayScene.onSceneReady.Add(OnSceneReady);
        }
    }
}
