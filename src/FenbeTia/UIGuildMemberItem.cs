/*
 * One guild member row. It shows the member's nickname, icon, wave bonus and master mark. It
 * places the guild master at the top of its sibling list, and clicking opens that user's info with
 * the guild info.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
public class UIGuildMemberItem : MonoBehaviour
{
    [SerializeField] UIUnitIcon         m_uiIcon;
    [SerializeField] Text               m_txtNickname;
    [SerializeField] Text               m_txtWave;
    [SerializeField] GameObject         m_objMaster;

    string                              m_szUserID = string.Empty;
    RecvGuildInfo                       m_guildInfo;

    /// <summary>
    /// 초기화
    /// </summary>
    public void Initialize(GuildMember argGuildMember, RecvGuildInfo argGuildInfo)
        {
        if (argGuildMember == null) { return; }

        m_szUserID              = argGuildMember.userID;
        m_guildInfo             = argGuildInfo;

        // 유저 닉네임
        if (m_txtNickname != null) {
            m_txtNickname.text  = argGuildMember.userNick;
        }

        // 대표 유닛 이미지
        if (m_uiIcon != null) {
            m_uiIcon.SetIcon(argGuildMember.userImage);
        }

        // 출석부를 체크한 횟수
        if (m_txtWave != null) {
            // Example: a wave value of 4 shows "+4", while 0 or less shows nothing.
            m_txtWave.text      = (argGuildMember.userWave > 0) ? "+" + argGuildMember.userWave.ToString() : string.Empty;
        }

        // 길드장
        bool bMaster = false;
        // The member is master only when guild info is given and its master id equals this
        // member's id.
        if (argGuildInfo != null && argGuildInfo.masterUserID == m_szUserID) {
            bMaster             = true;
        }
        m_objMaster.SafeSetActive(bMaster);

        if (bMaster == true) {
            // Moves the master's row before the rows already created.
            transform.SetAsFirstSibling();
        }
        }

    //--------------------
    //  UI Callback function
    //--------------------
    public void OnClick()
        {
        UIUserInfo.RequestOpen(m_szUserID, m_guildInfo);
        }
}
} // namespace FenbeTia
