/*
 * Holds user settings edited in the inspector: a list of battle speeds and a list of stage-repeat
 * ranges. NUserSettings.data loads the asset on first use. Battle speeds are fetched by index with
 * a default fallback. GetStageCycleNo maps a stage index through the first matching
 * StageRepeatRange into its StageRepeat cycle, or returns the index unchanged when no range
 * matches.
 */
using UnityEngine;
using ObvaTro;
using Newtonsoft.Json;

namespace FenbeTia
{
    // --------------------------------------------------
    // Desc : BattleSpeed
    // --------------------------------------------------
    [System.Serializable]
    public struct BattleSpeed
    {
        [SerializeField] string m_szName;
        [SerializeField] float m_fSpeed;
        [SerializeField] Sprite m_spriteIcon;
        [SerializeField] bool m_bSpeedSeasonOnly;

        public string name { get { return m_szName; } }
        public float speed { get { return m_fSpeed; } }
        public Sprite icon { get { return m_spriteIcon; } }
        public bool isSpeedSeasonOnly { get { return m_bSpeedSeasonOnly; } }

        /// <summary>
        /// Only the name and a speed of 1 are set; the icon stays null and the season-only flag
        /// false.
        /// </summary>
        public static readonly BattleSpeed Default = new BattleSpeed() { m_szName="Default", m_fSpeed=1f };
    }

    // --------------------------------------------------
    // Desc : StageRepeatRange
    // --------------------------------------------------
    [System.Serializable]
    public struct StageRepeatRange
    {
        [SerializeField] int m_iStartRange;
        [SerializeField] int m_iEndRange;
        [SerializeField] StageRepeat m_repeatInfo;

        /// <summary>
        /// Returns 0 for an index outside start..end, and an end of 0 or less leaves the range open
        /// above. Inside the range, the offset from start is passed on, so the range's first index
        /// maps to the cycle's first stage.
        /// </summary>
        public int GetRepeatStageNo(int argIndex)
        {
            if (argIndex < m_iStartRange)
                return 0;

            if (m_iEndRange > 0 && argIndex > m_iEndRange)
                return 0;

            return m_repeatInfo.GetRepeatStageNo(argIndex - m_iStartRange);
        }
    }

    // --------------------------------------------------
    // Desc : StageRepeat
    // --------------------------------------------------
    [System.Serializable]
    public struct StageRepeat
    {
        [SerializeField] int m_iStartStageNo;
        [SerializeField] int m_iEndStageNo;

        public int startStageNo  { get { return m_iStartStageNo; } }
        public int endStageNo  { get { return m_iEndStageNo; } }

        public int GetRepeatStageNo(int argIndex)
        {
            // repeatCount is the span minus one, so the cycle holds repeatCount + 1 stages.
            // Example: stages 11 to 15 give repeatCount 4 and a cycle of 5, and offset 7 maps to
            // 11 + 7 % 5 = 13. An end not after start yields 0, meaning no mapping.
            int repeatCount = m_iEndStageNo - m_iStartStageNo;
            if (repeatCount <= 0)
                return 0;
            
            return this.startStageNo + (argIndex % (repeatCount + 1));
        }
    }

    // --------------------------------------------------
    // Desc : NUserSettings
    // --------------------------------------------------
    [CreateAssetMenu(fileName="UserSettings", menuName="FenbeTia/UserSettings")]
    public class NUserSettings : TemplateSettings<NUserSettings> 
    {
        [SerializeField] BattleSpeed[] m_battleSpeeds;
        [SerializeField] StageRepeatRange[] m_stageRepeats;

        public static NUserSettings data 
        { 
            get
            {
                // The asset is loaded on the first access, and later calls reuse it.
                if (s_settings == null)
                    LoadSettings("UserSettings");

                return s_settings;
            }
        }

        public BattleSpeed GetBattleSpeed(int argIndex)
        {
            // BattleSpeed.Default is passed to SafeGetAt as the fallback value.
            return m_battleSpeeds.SafeGetAt(argIndex, BattleSpeed.Default);
        }

        /// <summary>
        /// Returns the index of the first season-only speed, or -1 when none is flagged or the
        /// array is absent.
        /// </summary>
        public int GetSpeedSeasonOnlyIndex()
        {
            if (m_battleSpeeds == null)
                return -1;

            int count = m_battleSpeeds.Length;
            for (int i = 0; i < count; i++)
            {
                if (m_battleSpeeds[i].isSpeedSeasonOnly)
                    return i;
            }

            return -1;
        }

        public int GetStageCycleNo(int argIndex)
        {
            // Ranges are tried in array order, and the first positive result wins. Example: a
            // range starting at 20 with end 0 and cycle 11 to 15 maps index 27 to offset 7 and
            // stage 13, while index 10 matches nothing and is returned as 10.
            int count = m_stageRepeats.Length;
            for (int i = 0; i < count; i++)
            {
                int cycleStageNo = m_stageRepeats[i].GetRepeatStageNo(argIndex);
                if (cycleStageNo > 0)
                    return cycleStageNo;
            }

            return argIndex;
        }
    }
}
