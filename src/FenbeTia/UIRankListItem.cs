/*
 * Fills one ranking row with rank, wave, nickname and profile image, and shows season markers only
 * for season rankings. When the row belongs to the signed-in player, it subscribes to user info
 * changes so a new nickname or image is shown right away. OnDestroy removes that subscription.
 */
using Cysharp.Text;

using UnityEngine;
using UnityEngine.UI;

using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;

namespace FenbeTia {
    public class UIRankListItem : MonoBehaviour {
        #region SERIALIZE_FIELD
        [SerializeField] Text m_txtRank;
        [SerializeField] Text m_txtWave;
        [SerializeField] Text m_txtNickname;
        [SerializeField] Image m_imgProfile;

        [SerializeField] GameObject[] m_objSeasons;
        [SerializeField] GameObject m_objMyRank;
        #endregion

        #region LOCAL_VARIABLE
        /// <summary>
        /// Starts empty and is set from the ranking in Initialize. It is used to detect the
        /// player's own row and to open user info.
        /// </summary>
        string m_szUserID = string.Empty;
        #endregion

        #region LOCAL_METHOD
        public void Initialize(IRanking argRanking, RANK_TYPE argType) {
            if (argRanking == null) {
                return;
            }

            m_szUserID = argRanking.userID;

            SetUserInfo(argRanking.userNick, argRanking.userImage);
            SetRankInfo(argRanking.userRanking, argRanking.userWave);

            m_objSeasons.SetActiveAll(argType == RANK_TYPE.SEASON_WAVE);

            bool isMyRank = (m_szUserID == NetworkManager.cloudID);
            if ( isMyRank) {
                // Only the player's own row subscribes; OnDestroy removes the handler whether or
                // not it was added.
                NetworkManager.onUserInfoChanged.Add(OnRecvUserInfo);
            }

            m_objMyRank.SafeSetActive(isMyRank);
        }

        void SetUserInfo(string argNickname, int argImage) {
            if (m_txtNickname != null) {
                m_txtNickname.text = argNickname;
            }

            if (m_imgProfile != null) {
                // The image number is used as the sprite name; if loading fails, the previous
                // sprite stays.
                var spriteProfile = NResourceManager.LoadSprite(ResourceCategoryType.IconUnit, argImage.ToString());

                if (spriteProfile != null) {
                    m_imgProfile.sprite = spriteProfile;
                }
            }
        }

        void SetRankInfo(int argRank, int argWave) {
            if (m_txtRank != null) {
                // A rank of zero or less is shown as "-".
                m_txtRank.text = argRank > 0 ? argRank.ToString() : "-";
            }

            if (m_txtWave != null) {
                m_txtWave.SetStageText(argWave);
            }
        }
        #endregion

        #region UI_EVENT
        public void OnClickUserInfo() {
            UIUserInfo.RequestOpen(m_szUserID);
        }
        #endregion

        #region CALLBACK
        void OnRecvUserInfo(RecvChangeInfo argUserInfoChange) {
            if (argUserInfoChange == null || m_szUserID != NetworkManager.cloudID) {
                return;
            }

            // Values are read again from NetworkManager rather than from the event payload.
            SetUserInfo(NetworkManager.userNickname, (int)NetworkManager.userImage);
        }
        #endregion

        #region UNITY_CALLBACK
        void OnDestroy() {
            NetworkManager.onUserInfoChanged.Delete(OnRecvUserInfo);
        }
        #endregion
    }
}
