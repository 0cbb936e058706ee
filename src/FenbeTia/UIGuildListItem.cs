/*
 * One row used in two lists. The guild search list fills name, emblem, level and member count from
 * a GuildListItem. The ranking list fills name, emblem, rank and wave from a GuildRanking and
 * highlights the player's own guild. Both keep the guild ID, so the row's buttons open
 * UIGuildMember for that guild.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UIGuildListItem : MonoBehaviour
    {
        [SerializeField] private Text m_txtGuildName;
        [SerializeField] private UIGuildIcon m_uiGuildIcon;
        [SerializeField] private Text m_txtGuildLevel;
        [SerializeField] private Text m_txtGuildMemberCount;
        /// <summary>
        /// Guild ID that both click handlers pass to UIGuildMember.RequestOpen.
        /// </summary>
        private int m_iGuildID;

        [SerializeField] private Text m_txtRank;
        [SerializeField] private Text m_txtWave;
        [SerializeField] private GameObject m_objMyGuild;

        public void Initialize(GuildListItem argGuild)
        {
            if (argGuild == null)
                return;

            m_iGuildID = argGuild.guildID;

            int level = 0;
            // The level comes from the guild's wave total through GuildLevelData; with no matching
            // level it stays 0.
            var guildLevel = GuildLevelData.GetLevel(argGuild.guildWave);
            if(guildLevel != null)
            {
                level = guildLevel.level;
            }

            if (m_txtGuildName != null)
            {
                m_txtGuildName.text = argGuild.guildName;
            }
            if(m_txtGuildLevel != null)
            {
                // Level 0 shows an empty label rather than "Lv 0"; level 3 shows "Lv 3".
                m_txtGuildLevel.text = (level > 0) ? ("Lv " + level) : string.Empty;
            }
            if (m_uiGuildIcon != null)
            {
                m_uiGuildIcon.SetIcon(argGuild.guildMark);
            }
            if (m_txtGuildMemberCount != null)
            {
                // Capacity is a fixed 20, so 12 members shows "12/20".
                m_txtGuildMemberCount.text = string.Format("{0}/{1}", argGuild.memberCount, 20);
            }
        }

        public void OnClickJoin()
        {
            // No join request is sent from here; the member view opens for this guild.
            UIGuildMember.RequestOpen(m_iGuildID);
        }

        public void Initialize(GuildRanking argGuildRank)
        {
            if (argGuildRank == null)
                return;

            m_iGuildID = argGuildRank.guildID;

            if(m_txtGuildName != null)
            {
                m_txtGuildName.text = argGuildRank.guildName;
            }
            if(m_uiGuildIcon != null)
            {
                m_uiGuildIcon.SetIcon(argGuildRank.guildMark);
            }
            if(m_txtRank != null)
            {
                m_txtRank.text = argGuildRank.guildRanking.ToString();
            }
            if (m_txtWave != null)
            {
                m_txtWave.text = argGuildRank.guildWave.ToString();
            }

            // Compares against the player's current guild ID held by NetworkManager.
            bool isMyGuild = NetworkManager.guildID == m_iGuildID;
            m_objMyGuild.SafeSetActive(isMyGuild);
        }

        public void OnClickInfo()
        {
            UIGuildMember.RequestOpen(m_iGuildID);
        }
    }
}
