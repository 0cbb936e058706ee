using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
    /// <summary>
    /// CSV 데이터를 읽어서 지역화 문자열을 제공함.
    /// [참고]
    /// 유니티에서 유니코드(UTF-8) 텍스트 파일을 읽을 때 
    /// 텍스트 파일의 첫 번째 줄에 특정 유니코드 값이 포함되어 있어서
    /// 제대로된 값을 읽지 못할 수 있음. (IText2dExcel.cs 에서 유니코드 값 제거처리 주의)
    /// </summary>
    public class StringLocalizer : MonoSingleton<StringLocalizer>
    {
        /// <summary>
        /// 텍스트 종류 ID
        /// </summary>
        public enum LANGUAGE
        {
            /// <summary>
            /// NONE lies outside every per-language table. The values 0 to 4 index LANGUAGE_NAMES,
            /// LANGUAGE_TAG and LANGUAGE_CULTURE, so the enum order must stay aligned with those
            /// arrays.
            /// </summary>
            NONE                        = -1,
            KOREAN                      = 0,
            ENGLISH                     = 1,
            CHINESE_SIMPLIFIED          = 2,   // 중국어 간체
            CHINESE_TRADITIONAL         = 3,   // 중국어 번체
            JAPANESE                    = 4,
        }

        #region class Option.
        /// <summary>
        /// An inspector entry that pairs a language with the font used for it.
        /// </summary>
        [Serializable]
        public class Option
        {
            [SerializeField]
            private Font            m_font          = null;
            [SerializeField]
            private LANGUAGE        m_eLanguage     = LANGUAGE.NONE;

            public LANGUAGE language
            {
                get { return m_eLanguage; }
            }

            public Font font
            {
                get { return m_font; }
            }
        }
        #endregion

        #region var.
        /// <summary>
        /// 기본 폰트 (KO: 바탕 계열, EN/JP: 고딕 계열, CN: DIMHEI 계열 => 폰트를 대입해줘도 없으면 제대로 보이지 않음)
        /// </summary>
        public static Font  currentDefaultFont  { get; private set; }

        /// <summary>
        /// 현재 사용하는 언어 이벤트.
        /// </summary>
        public static EventEx.Type<LANGUAGE>    onLanguage;

        /// <summary>
        /// 저장키.
        /// </summary>
        private const string PREFS_KEY_LANGUAGE = "PREFS_KEY_LANGUAGE";
        /// <summary>
        /// 로컬 테이블 열 이름 : 한국어
        /// </summary>
        private const string KOREAN_COL_NAME            = "TEXT_KOR";
        /// <summary>
        /// 로컬 테이블 열 이름 : 영어
        /// </summary>
        private const string ENGLISH_COL_NAME           = "TEXT_ENG";
        /// <summary>
        /// 로컬 테이블 열 이름 : 중국어(간체)
        /// </summary>
        private const string CHINESE_SIMPLIFIED_COL_NAME    = "TEXT_CHI_CAN";
        /// <summary>
        /// 로컬 테이블 열 이름 : 중국어(번체)
        /// </summary>
        private const string CHINESE_TRADITIONAL_COL_NAME   = "TEXT_CHI_BUN";
        /// <summary>
        /// 로컬 테이블 열 이름 : 일본어
        /// </summary>
        private const string JAPANESE_COL_NAME          = "TEXT_JAP";

        /// <summary>
        /// 대체 문자.
        /// </summary>
        private const char SUBSTITION_CHAR = '*';

        /// <summary>
        /// A CSV table with a KEY_TEXT column and one text column per language, selected by
        /// ColName.
        /// </summary>
        [SerializeField]
        private TextAsset   m_textAsset     = null;

        /// <summary>
        /// The banned-word CSV is read through the same language column names as the text table.
        /// </summary>
        [SerializeField]
        private TextAsset   m_textBannedWord    = null;

        /// <summary>
        /// 언어 옵션.
        /// </summary>
        [SerializeField]
        private List<Option>    m_lstLangOptions    = new List<Option>();

        #region table
        /// <summary>
        /// 로컬라이징 문자열 테이블.
        /// </summary>
        private static Dictionary<string, string> s_dicLocalStrings   = new Dictionary<string, string>();
        /// <summary>
        /// 금칙어 문자열 테이블.
        /// </summary>
        private static List<string> s_lstBannedWords                    = new List<string>();

        /// <summary>
        /// 언어별 명칭.
        /// [참조]
        /// 언어 테이블에 언어 이름이랑 버튼 텍스트에 지역화 문자열을 등록해 놓았기 때문에
        /// 그 문자열로 대체해서 사용 가능.
        /// </summary>
        private static readonly string[] LANGUAGE_NAMES =
        {
            "한국어",
            "ENGLISH",
            "简体中文",
            "繁體中文",
            "日本語"
        };

        /// <summary>
        /// 언어 태그.
        /// </summary>
        private static readonly string[] LANGUAGE_TAG =
        {
            "ko-KR",
            "en-US",
            "zh-CN",
            "zh-TW",
            "ja-JP"
        };

        /// <summary>
        /// 언어 문화권.
        /// </summary>
        private static readonly CultureInfo[]   LANGUAGE_CULTURE    =
        {
            new CultureInfo( "ko-KR" ),
            new CultureInfo( "en-US" ),
            new CultureInfo( "zh-CN" ),
            new CultureInfo( "zh-TW" ),
            new CultureInfo( "ja-JP" )
        };
        #endregion
        #endregion

        #region Methods.
        /// <summary>
        /// 테이블 파싱.
        /// </summary>
        private bool LoadLocalString(LANGUAGE newLanguage)
        {
            // Without a table nothing loads, and currentDefaultFont and the banned words keep
            // their previous values.
            if (m_textAsset == null)
            {
                // 텍스트 테이블이 정의 되지 않음.
                return false;
            }

            // The static dictionary is replaced before parsing starts. On a CSV failure it is
            // therefore already empty, and every lookup returns its ID.
            bool bRet   = ParseTable(m_textAsset.text, newLanguage);
            if(bRet == false)
            {
                // 로딩 실패한 경우.
                return false;
            }

            {
                // 언어 옵션 정보가 존재.
                Option option = GetOption(newLanguage);
                // A language without an option clears the font, so UILocalizedText restores each
                // text's authored font.
                if(option != null)
                {
                    currentDefaultFont  = option.font;
                }
                else
                {
                    currentDefaultFont  = null;
                }
            }

            // The banned-word list is only rebuilt when an asset is set; otherwise the earlier
            // list stays.
            if(m_textBannedWord != null)
            {
                // 금칙어 설정.
                ParseBannedWord(m_textBannedWord.text, newLanguage);
            }

            return true;
        }

        /// <summary>
        /// 언어에 따른 옵션.
        /// </summary>
        public Option GetOption(LANGUAGE eLanguage)
        {
            // Null entries are skipped and the first matching option wins. Later duplicates are
            // ignored.
            foreach (Option opt in m_lstLangOptions)
            {
                if (opt == null)
                {
                    continue;
                }

                if (opt.language != eLanguage)
                {
                    continue;
                }

                return opt;
            }

            return null;
        }

        #region MonoBehaviour.
        /// <summary>
        /// 초기화.
        /// </summary>
        protected override void OnAwake()
        {
            // The table is loaded before anyone is notified, and onLanguage fires only when
            // loading succeeded. Components that start later read the language themselves in their
            // own Start.
            LANGUAGE eLanguage  = currentLanguage;
            // 언어를 먼저 로딩 해야 사용하는 객체가 언어 갱신 시점을 받을 수 있음.
            if(LoadLocalString( eLanguage ) == true)
            {
                // 테이블이 로딩된 경우.
                onLanguage.Call(eLanguage);
            }
        }
        #endregion
        #endregion

        #region static.
        /// <summary>
        /// 현재 설정된 언어.
        /// </summary>
        public static LANGUAGE currentLanguage
        {
            get { return LANGUAGE.CHINESE_SIMPLIFIED; }
            set { }
        }

        /// <summary>
        /// 현재 문화권.
        /// </summary>
        public static CultureInfo currentCultureInfo
        {
            // This follows currentLanguage, so it changes whenever that value does.
            get { return GetLanguageCultureInfo(currentLanguage); }
        }

        /// <summary>
        /// 사용 언어의 명칭을 확인.
        /// </summary>
        public static string GetLanguageName(LANGUAGE eLanguage)
        {
            int iLang   = (int)eLanguage;
            // NONE and any other out-of-range value give an empty string.
            if( iLang < 0 || iLang >= LANGUAGE_NAMES.Length )
            {
                return string.Empty;
            }

            return LANGUAGE_NAMES[iLang];
        }

        /// <summary>
        /// 언어 태그.
        /// </summary>
        public static string GetLanguageTag(LANGUAGE eLanguage)
        {
            return LANGUAGE_TAG.SafeGetAt(eLanguage);
        }

        /// <summary>
        /// 문화권 정보 반환.
        /// </summary>
        public static CultureInfo GetLanguageCultureInfo(LANGUAGE eLanguage)
        {
            return LANGUAGE_CULTURE.SafeGetAt(eLanguage);
        }

        /// <summary>
        /// 지역화된 문자열 반환.
        /// </summary>
        /// <param name="szTextID">텍스트 종류.</param>
        /// <returns>현재 활성화 되어있는 언어로된 텍스트.</returns>
        /// 
        public static string GetLocalizedString(string szTextID)
        {
            // A null or empty ID gives an empty string, not a lookup.
            if(string.IsNullOrEmpty(szTextID) == true)
            {
                return string.Empty;
            }

            string szLocalText;
            if (s_dicLocalStrings.TryGetValue(szTextID, out szLocalText) == true)
            {
                return szLocalText;
            }

            // A missing key returns the ID itself, so untranslated keys show as raw ID text. Rows
            // whose text equals the key were never stored and end up here with the same result.
            return szTextID;
        }

        /// <summary>
        /// 로컬라이트 열 명칭 반환.
        /// </summary>
        /// <param name="eLang"></param>
        /// <returns></returns>
        private static string ColName( LANGUAGE eLang )
        {
            // Any language without a case here reads the English column.
            switch ( eLang )
            {
                case LANGUAGE.KOREAN:
                    return KOREAN_COL_NAME;
                case LANGUAGE.CHINESE_SIMPLIFIED:
                    return CHINESE_SIMPLIFIED_COL_NAME;
                case LANGUAGE.CHINESE_TRADITIONAL:
                    return CHINESE_TRADITIONAL_COL_NAME;
                case LANGUAGE.JAPANESE:
                    return JAPANESE_COL_NAME;
                default:
                    break;
            }

            return ENGLISH_COL_NAME;
        }

        /// <summary>
        /// CSV 파일을 파싱 하여 StringTable에 저장.
        /// </summary>
        /// <param name="szCSV">CSV 텍스트 파일의 내용.</param>
        /// <param name="eLang">변환 언어.</param>
        /// <returns>성공시 true, 실패시 false</returns>
        private static bool ParseTable(string szCSV, LANGUAGE eLang)
        {
            // The out argument writes straight into the static field, replacing the whole
            // dictionary rather than merging into it.
            return ParseTable(szCSV, out s_dicLocalStrings, ColName( eLang ));
        }

        /// <summary>
        /// CSV 파일을 파싱 하여 StringTable에 저장.
        /// </summary>
        /// <param name="szTableData">CSV 텍스트 파일의 내용.</param>
        /// <param name="outdata">결과 저장.</param>
        /// <param name="szColName">CSV 에서 읽을 문자열 열.</param>
        /// <returns>성공시 true, 실패시 false</returns>
        private static bool ParseTable(string szTableData, out Dictionary<string, string> outdata, string szColName)
        {
            // The dictionary is created before parsing, so the out target is never null, even when
            // parsing fails.
            outdata                     = new Dictionary<string, string>();
            CSVData xCSV                = new CSVData();
            if (xCSV.ParseCSV(szTableData) == false)
            {
                return false;
            }

            // i. 컬럼명을 키로 해서 열 정보를 찾아둔다.
            int szColIndex              = xCSV.GetColumnIndex(szColName);

            // ii. 첫행 빼고 나머진 문자열.
            for (int i = 1; i < xCSV.GetLineCount; ++i)
            {
                try
                {
                    string szKey        = xCSV.GetString(i, "KEY_TEXT");
                    // Blank keys are skipped, and for a duplicate key the first row wins.
                    if( string.IsNullOrEmpty(szKey) == true || outdata.ContainsKey(szKey) == true)
                    {
                        continue;
                    }

                    string szValue      = ParseEscape(xCSV.GetString(i, szColIndex));
                    // An empty cell falls back to the key. The key is escape-parsed, so a key
                    // containing \n is stored with a real line break.
                    if(string.IsNullOrEmpty(szValue) == true)
                    {
                        szValue         = ParseEscape(szKey);
                    }

                    // A value equal to its key is not stored, because the lookup already falls
                    // back to the key.
                    if(szKey == szValue)
                    {
                        continue;
                    }

                    outdata.Add(szKey, szValue);
                }
                catch (Exception e)
                {
                    // A failing row is logged with the whole table text and skipped. The remaining
                    // rows still load.
                    DebugEmpty.LogErrorFormat("load row failed. table = [{0}], row = [{1}]\nerror = {2}", szTableData, i, e);
                }
            }

            return true;
        }

        /// <summary>
        /// 표시 문자열에서 제어 문자 처리 (부분 대응).
        /// </summary>
        /// <param name="szText"></param>
        /// <returns></returns>
        public static string ParseEscape(string szText)
        {
            // Only the two-character sequence backslash-n is converted; other escapes stay
            // literal. A null input throws.
            return szText.Replace("\\n", Environment.NewLine);
        }

        /// <summary>
        /// CSV 파일을 파싱 하여 StringTable에 저장.
        /// </summary>
        /// <param name="szCSV">CSV 텍스트 파일의 내용.</param>
        /// <param name="eLang">변환 언어.</param>
        /// <returns>성공시 true, 실패시 false</returns>
        private static bool ParseBannedWord(string szCSV, LANGUAGE eLang)
        {
            return ParseBannedWord(szCSV, out s_lstBannedWords, ColName( eLang ));
        }

        /// <summary>
        /// CSV 파일을 파싱 하여 StringTable에 저장.
        /// </summary>
        /// <param name="szTableData">CSV 텍스트 파일의 내용.</param>
        /// <param name="outdata">결과 저장.</param>
        /// <param name="szColName">CSV 에서 읽을 문자열 열.</param>
        /// <returns>성공시 true, 실패시 false</returns>
        private static bool ParseBannedWord(string szTableData, out List<string> outdata, string szColName)
        {
            // The list is replaced rather than appended to, so words from the previous language
            // are dropped.
            outdata                 = new List<string>();
            CSVData xCSV            = new CSVData();
            if (xCSV.ParseCSV(szTableData) == false)
            {
                return false;
            }

            // i. 컬럼명을 키로 해서 열 정보를 찾아둔다.
            int szColIndex          = xCSV.GetColumnIndex(szColName);

            // ii. 첫행 빼고 나머진 문자열.
            for (int i = 1; i < xCSV.GetLineCount; ++i)
            {
                try
                {
                    string szElement = ParseEscape(xCSV.GetString(i, szColIndex));
                    // Empty entries never reach the list. This matters because IndexOf with an
                    // empty string returns 0, and the filter loop would then never end.
                    if (string.IsNullOrEmpty(szElement))
                    {
                        continue;
                    }

                    outdata.Add(szElement);
                }
                catch (Exception e)
                {
                    DebugEmpty.LogErrorFormat("load row failed. table = [{0}], row = [{1}]\nerror = {2}", szTableData, i, e);
                }
            }

            return true;
        }

        /// <summary>
        /// 대체 문자열 반환.
        /// </summary>
        /// <param name="iLength"></param>
        /// <returns></returns>
        private static string GetReplaceWord(int iLength)
        {
            // Example: iLength 3 gives "***". A value of zero or less gives an empty string.
            string szRet    = string.Empty;
            for (int i = 0; i < iLength; i++)
            {
                szRet   += SUBSTITION_CHAR;
            }

            return szRet;
        }

        /// <summary>
        /// 텍스트에서 금칙어 부분을 제거.
        /// </summary>
        /// <param name="szText"></param>
        /// <returns></returns>
        public static string FilterBannedWord(string szText)
        {
            string szRet    = szText;
            foreach (string element in s_lstBannedWords)
            {
                // 금칙어 종류만큼 반복 필요.
                int iStart  = -1;                    

                do
                {
                    // The search is ordinal and ignores case. Each match is replaced by the same
                    // number of '*', so the length of the text never changes.
                    iStart      = szRet.IndexOf(element, StringComparison.OrdinalIgnoreCase);
                    if (iStart >= 0)
                    {
                        // 금칙어를 치환 문자열로 변경.
                        int iLength = element.Length;
                        // This handles a match at the start of the text. The general branch below
                        // would give the same result.
                        if(iStart == 0)
                        {
                            szRet   = GetReplaceWord(iLength) + szRet.Substring(iStart + iLength);
                        }
                        else
                        {
                            // Example: "abXYcd" with the banned word "xy" becomes "ab**cd".
                            szRet   = szRet.Substring(0, iStart) + GetReplaceWord(iLength) + szRet.Substring(iStart + iLength);
                        }
                    }

                } while(iStart >= 0);
            }

            return szRet;
        }

        /// <summary>
        /// 텍스트에서 금칙어를 포함 하는지.
        /// </summary>
        /// <param name="argText"></param>
        /// <returns></returns>
        public static bool IsContainBannedWord(string argText)
        {
            foreach (string element in s_lstBannedWords)
            {
                // Matching here is ordinal and case-sensitive, while FilterBannedWord ignores
                // case.
                if (argText.Contains(element) == true)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
