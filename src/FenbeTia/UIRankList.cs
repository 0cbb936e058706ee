/*
 * Ranking popup for wave or season-wave rankings, shown as either the top list or the player's own
 * standing. The current type and mode live in two fields; any change to either calls ReqRank,
 * which clears the list, shows the loading object and sends the matching network request.
 * Responses arrive through NetworkManager events. A response is dropped while the popup is closed
 * or when it no longer matches the current type and mode; otherwise ListRanking builds rows sorted
 * by rank. In own-rank mode the list scrolls to the player's row.
 */
using System.Linq;

using Cysharp.Text;

using UnityEngine;
using UnityEngine.UI;

using ObvaTro;
using static ObvaTro.EventEx;
using Syleto.Obnenor;
using UnityEngine.Events;

namespace FenbeTia {
    public class UIRankList : UIPopupGlobal<UIRankList> {
        #region SERIALIZE_FIELD
        [SerializeField] UIRankListItemMaker m_itemMaker;
        [SerializeField] UIScrollSetter m_scrollSetter;

        [SerializeField] GameObject[] m_objTabs;
        [SerializeField] InputField m_inputID;

        [SerializeField] GameObject m_objTopRank;
        [SerializeField] GameObject m_objMyRank;

        [SerializeField] GameObject m_objLoading;
        #endregion

        #region LOCAL_VARIABLE
        /// <summary>
        /// Changed only through SetRankType, which sends a request only when the type or mode
        /// differs, so re-clicking the current tab sends nothing.
        /// </summary>
        RANK_TYPE m_eRankType;
        bool m_bTopRanking;
        #endregion

        #region LOCAL_METHOD
        void ListRanking<T>(T[] argRankings, RANK_TYPE argRankType, string argFocusID = "") where T : IRanking {
            // Loading is hidden first, so it is cleared even when the item maker or the list is
            // missing.
            m_objLoading.SafeSetActive(false);

            if (m_itemMaker == null) {
                return;
            }

            m_itemMaker.RestorePosition();
            m_itemMaker.ClearChildren();

            if (argRankings == null) {
                return;
            }

            bool seekFocusID = !string.IsNullOrEmpty(argFocusID);
            RectTransform rectFocusItem = null;

            // Rows are built in ascending rank order whatever order the server sent, and null
            // entries are skipped.
            foreach (var rankItemInfo in argRankings.OrderBy(x => x.userRanking)) {
                if (rankItemInfo == null) {
                    continue;
                }

                var listItem = m_itemMaker.CreateChild();
                if (listItem == null) {
                    continue;
                }

                listItem.Initialize(rankItemInfo, argRankType);

                if (seekFocusID) {
                    if (argFocusID == rankItemInfo.userID) {
                        // If several rows match the focus ID, the last one built is the one
                        // scrolled to.
                        rectFocusItem = listItem.transform as RectTransform;
                    }
                }
            }

            if (rectFocusItem != null && m_scrollSetter != null) {
                m_scrollSetter.SetScrollPosition(rectFocusItem);
            }
        }

        void SetRankType(RANK_TYPE argRankType, bool argTopRank) {
            bool isChanged = false;

            if (m_eRankType != argRankType) {
                m_eRankType = argRankType;

                if (m_objTabs != null) {
                    // Tab objects are matched by index to the enum's integer value, so value 1
                    // activates only index 1 and hides the rest.
                    int rankTypeValue = (int)argRankType;
                    for (int i = 0, e = m_objTabs.Length; i < e; i++) {
                        if (m_objTabs[i] == null) {
                            continue;
                        }

                        m_objTabs[i].SetActive(i == rankTypeValue);
                    }
                }

                isChanged = true;
            }

            if (m_bTopRanking != argTopRank) {
                m_bTopRanking = argTopRank;
                m_objTopRank.SafeSetActive(argTopRank);
                m_objMyRank.SafeSetActive(!argTopRank);

                isChanged = true;
            }

            // Collecting changes into one flag means changing both type and mode still sends only
            // one request.
            if (isChanged) {
                ReqRank();
            }
        }

        void ReqRank() {
            if (m_itemMaker != null) {
                m_itemMaker.ClearChildren();
            }

            m_objLoading.SafeSetActive(true);

            switch (m_eRankType) {
                case RANK_TYPE.WAVE:
                    if (m_bTopRanking) {
                        // Top mode asks for ranks 1 to 100; own-rank mode calls the overload with
                        // no arguments.
                        NetworkManager.ReqRank(1, 100);
                    } else {
                        NetworkManager.ReqRank();
                    }
                    break;

                case RANK_TYPE.SEASON_WAVE:
                    if (m_bTopRanking) {
                        NetworkManager.ReqSeasonRank(1, 100);
                    } else {
                        NetworkManager.ReqSeasonRank();
                    }
                    break;
            }
        }
        #endregion

        #region OVERRIDE_METHOD
        public override void Open(On onClose = null) {
            // Sign-in, network connection and the blacklist are checked in that order; any failure
            // returns before a request is sent or the popup opens.
            if (!ObnenorSDKManager.CheckSignedIn(true)) {
                return;
            }

            if (!NetworkStatus.CheckNetworkConnection(true)) {
                return;
            }

            if (FirebaseConfig.IsBlackList(ObnenorSDKManager.PlayerID, true)) {
                return;
            }

            ReqRank();
            base.Open(onClose);
        }
        #endregion

        #region CALLBACK
        void OnRecvRank(RecvRank argRankData) {
            if (!isOpend) {
                return;
            }

            if (argRankData == null) {
                return;
            }

            // Drops responses that arrive after the user has switched type or mode, so an old
            // reply cannot overwrite the current list.
            if (m_eRankType != RANK_TYPE.WAVE || m_bTopRanking != argRankData.isTopRanking) {
                return;
            }

            string focusID = string.Empty;
            // Only own-rank mode focuses on the player's cloud ID; top mode passes an empty ID, so
            // no row is scrolled to.
            if (!m_bTopRanking) {
                focusID = NetworkManager.cloudID;
            }

            ListRanking(argRankData.rankingList, RANK_TYPE.WAVE, focusID);
        }

        void OnRecvSeasonRank(RecvSeasonRank argRankData) {
            if (!isOpend) {
                return;
            }

            if (argRankData == null) {
                return;
            }

            if (m_eRankType != RANK_TYPE.SEASON_WAVE || m_bTopRanking != argRankData.isTopRanking) {
                return;
            }

            string focusID = string.Empty;
            if (!m_bTopRanking) {
                focusID = NetworkManager.cloudID;
            }

            ListRanking(argRankData.rankingList, RANK_TYPE.SEASON_WAVE, focusID);
        }
        #endregion

        #region UI_EVENT
        public void OnClickRank(int argRankType) {
            // The button's integer is cast to the enum, and the current top or own mode is kept.
            RANK_TYPE eType = (RANK_TYPE)argRankType;
            SetRankType(eType, m_bTopRanking);
        }

        public void OnClickMyRank() {
            if (!m_bTopRanking) {
                return;
            }

            SetRankType(m_eRankType, false);
        }

        public void OnClickTopRank() {
            if (m_bTopRanking) {
                return;
            }

            SetRankType(m_eRankType, true);
        }

        void OnIdSearch(string argUserID) {
            UIUserInfo.RequestOpen(argUserID);
        }

        public void OnClickSearch() {
            var userID = string.Empty;

            if (m_inputID != null) {
                // When the input field is missing, an empty ID is passed to the user info request.
                userID = m_inputID.text;
            }

            OnIdSearch(userID);
        }
        #endregion

        #region UNITY_CALLBACK
        protected override void OnDestroy() {
            base.OnDestroy();

            NetworkManager.onRank.Delete(OnRecvRank);
            NetworkManager.onSeasonRank.Delete(OnRecvSeasonRank);
        }

        void Start() {
            NetworkManager.onRank.Add(OnRecvRank);
            NetworkManager.onSeasonRank.Add(OnRecvSeasonRank);
            // Pressing Enter in the ID field runs the same search path as the search button.
            m_inputID.AddListnerOnEnter(OnIdSearch, true);

            CloseSilently();
        }
        #endregion
    }
}
