/*
 * Entry popup for guilds, with Join and Create buttons. Opening is refused, and nothing is shown,
 * unless the player has reached the guild stage, is signed in, is online and is not blacklisted.
 * The Join and Create buttons repeat their own stage checks. A stage observer toggles a lock over
 * Create. A create or join response closes this popup.
 */
using UnityEngine;
using ObvaTro;
using ObvaTro.ObservableType;
using Syleto.Obnenor;

namespace FenbeTia
{
    public class UIGuildJoin : UIPopupGlobal<UIGuildJoin>
    {
        [SerializeField] private GameObject m_objLockCreate;
        [SerializeField] private UnityEngine.UI.Text m_txtCreateOpenStage;

        [SerializeField] private UICurrencyAmount m_uiCreatePrice;

        public override void Open(EventEx.On onClose = null)
        {
            // The checks run in order, and the first failure returns before the remaining ones
            // run.
            if (!NUserManager.IsEnoughStageProgress(NCastleSettings.data.guildOpenStage, true, "길드 이용 불가"))
                return;

            if (!ObnenorSDKManager.CheckSignedIn())
                return;

            if (!NetworkStatus.CheckNetworkConnection(true))
                return;

            if (FirebaseConfig.IsBlackList(ObnenorSDKManager.PlayerID, true))
                return;

            base.Open(onClose);
        }

        public void OnClickJoin()
        {
            // Repeats the open-stage check before moving on to the guild list.
            if (!NUserManager.IsEnoughStageProgress(NCastleSettings.data.guildOpenStage, true, "길드 이용 불가"))
                return;

            UIGuildList.RequestOpen();
        }

        public void OnClickCreate()
        {
            // Creating needs its own stage and the create price. Both are checked before
            // UIGuildCreate opens, and that popup shows the same price.
            if (!NUserManager.IsEnoughStageProgress(NCastleSettings.data.guildCreateStage, true, "길드 생성 불가"))
                return;

            if (!NUserManager.HasEnoughMoney(NRewardSettings.data.priceGuildCreate, true))
                return;

            UIGuildCreate.RequestOpen();
        }

        public virtual void OnStageProgress(ObEncInt argCurrentStage)
        {
            int currentStage = argCurrentStage;
            // The lock shows while the stage is below the create stage. For example, stage 9 with
            // a create stage of 10 keeps it on, and reaching 10 hides it.
            m_objLockCreate.SafeSetActive(currentStage < NCastleSettings.data.guildCreateStage);
        }

        void OnGuildCreate(RecvGuildCreate argGuildCreate)
        {
            Close();
        }

        void OnGuildJoin(RecvGuildJoin argGuildJoin)
        {
            Close();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            NUserManager.currentStage.DelObserver(OnStageProgress);
            NetworkManager.onGuildCreate.Delete(OnGuildCreate);
            NetworkManager.onGuildJoin.Delete(OnGuildJoin);
        }

        void Start()
        {
            // The unlock-stage label and the price are filled once; only the lock overlay tracks
            // later stage changes.
            m_txtCreateOpenStage.SetStageText(NCastleSettings.data.guildCreateStage);

            if(m_uiCreatePrice != null)
            {
                m_uiCreatePrice.SetAmount(NRewardSettings.data.priceGuildCreate);
            }

            // This observer and the two response handlers pair with the removals in OnDestroy.
            NUserManager.currentStage.AddObserver(OnStageProgress, true);
            NetworkManager.onGuildCreate.Add(OnGuildCreate);
            NetworkManager.onGuildJoin.Add(OnGuildJoin);
            CloseSilently();
        }
    }
}
