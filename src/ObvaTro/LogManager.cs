using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace ObvaTro
{
    /// <summary>
    /// Writes a CSV play log under persistentDataPath. The writer is static, so all instances share
    /// one file handle.
    /// </summary>
    public class LogManager : MonoSingleton< LogManager >
    {
        /// <summary>
        /// 구분자.
        /// </summary>
        private const string DELIMETER  = ",";

        #region class Column
        [Serializable]
        public struct Column
        {
            /// <summary>
            /// 이름.
            /// </summary>
            [SerializeField]
            public string           name;
            /// <summary>
            /// 값.
            /// </summary>
            [SerializeField]
            public EventEx.TypeCheck<string>  getValue;

            /// <summary>
            /// Each column pairs a header name with a callback that is run again every time a
            /// prefixed line is written.
            /// </summary>
            public Column(string argName, EventEx.Check<string> argValueFunction)
            {
                name                    = argName;
                getValue                = new EventEx.TypeCheck<string>();
                getValue.Set(argValueFunction);
            }
        }
        #endregion

        /// <summary>
        /// 로그 기록 여부.
        /// </summary>
        [SerializeField]
        private bool        m_bEnableLog        = false;

        /// <summary>
        /// 로그 파이.
        /// </summary>
        private static TextWriter   m_writerLog     = null;

        /// <summary>
        /// 로그 이름.
        /// </summary>
        [SerializeField]
        private string              m_logName       = "test";
        /// <summary>
        /// 로그 파일 경로 (출력 사용 서식: {0}(로그 이름)).
        /// </summary>
        [SerializeField]
        private string              m_logFilePath   = "LOG_PLAY_{0}.csv";
        /// <summary>
        /// 공통 열 정보.
        /// </summary>
        [SerializeField]
        private List<Column>        m_columns       = new List<Column>();

        /// <summary>
        /// 접두어 없을 때 출력.
        /// </summary>
        [SerializeField]
        private string              m_szEmptyPrefix = string.Empty;

        /// <summary>
        /// 플레이 로그 기록 여부.
        /// </summary>
        public bool isEnableLog
        {
            get { return false; }
        }

        /// <summary>
        /// 비어 있는 로그 접두어.
        /// </summary>
        public string emptyPrefix
        {
            get { return m_szEmptyPrefix; }
        }

        /// <summary>
        /// 로그 헤더 생성.
        /// </summary>
        /// <returns></returns>
        public string GetColumnNames()
        {
            // 앞쪽에 공통 사항 먼저 표시.
            string szHeader     = "시간,로그";
            // empty에서 구분자로 알수 있도록 처리.
            string szEmpty      = ",,";
            // Column names follow the two fixed columns in list order, the same order in which
            // GetLogPrefix writes the values.
            foreach(Column element in m_columns)
            {
                szHeader    = szHeader.Attach(element.name, DELIMETER);

                szEmpty     = szEmpty.Attach(" ", DELIMETER);
            }

            // The empty prefix is built only when none was set in the inspector, and only once.
            // Columns added afterwards do not change it.
            if(string.IsNullOrEmpty(m_szEmptyPrefix) == true)
            {
                m_szEmptyPrefix = szEmpty + " --> ,";
            }

            return szHeader;
        }

        /// <summary>
        /// 공통 컬럼을 추가.
        /// </summary>
        /// <param name="argName">열 이름.</param>
        /// <param name="argValueFunction">열 데이터.</param>
        public void AddColumn(string argName, EventEx.Check<string> argValueFunction)
        {
            // A column added after a file's header was written does not change that header, so
            // rows then have more fields than the header.
            m_columns.Add(new Column(argName, argValueFunction));
        }

        /// <summary>
        /// 공통 데이터 문자열 반환.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetLogPrefix(string argLogType)
        {
            // The timestamp format follows the current culture. Column values are written as they
            // are, with no CSV quoting.
            string strRet   = DateTime.Now.ToString() + DELIMETER + argLogType;

            foreach (Column element in m_columns)
            {
                strRet  = strRet.Attach(element.getValue.Call(), DELIMETER);
            }

            return strRet;
        }

        /// <summary>
        /// 로그 파일 경로 얻기.
        /// </summary>
        /// <returns></returns>
        private string GetLogFilePath()
        {
            // Example: m_logName "test" gives persistentDataPath + "/LOG_PLAY_test.csv".
            StringBuilder szFilePath = new StringBuilder();
            szFilePath.Append(Application.persistentDataPath);
            szFilePath.Append("/");
            szFilePath.Append(string.Format(m_logFilePath, m_logName));

            return szFilePath.ToString();
        }

        /// <summary>
        /// 플레이 로그 쓰기.
        /// </summary>
        public void OpenPlayLog()
        {
            // While a writer is open, further calls do nothing.
            if (isEnableLog == true && m_writerLog == null)
            {
                string szNewHeader = GetColumnNames();

                string szFilePath = GetLogFilePath();
                // Only a new file gets a header. An existing file is appended to as it is, so its
                // header reflects the columns at creation time. File.Create returns an open
                // stream, which is disposed at once so the writer can open the same path.
                if (File.Exists(szFilePath) == false)
                {
                    // i. 파일 생성.
                    File.Create(szFilePath).Dispose();

                    // ii. 헤더 기록.
                    m_writerLog = new StreamWriter( szFilePath, true, Encoding.UTF8 );
                    // With Encoding.UTF8, StreamWriter writes a byte-order mark when the file is
                    // empty, so a new log starts with one.
                    m_writerLog.WriteLine( szNewHeader );

                    // iii. 로그인.
                    m_writerLog.WriteLine( GetLogPrefix( "로그인" ) );
                }
                else
                {
                    // 이미 파일이 존재하는 경우 (헤더는 업로드시 파일명에 주위하여 별도 처리를 사용한다)
                    m_writerLog = new StreamWriter( szFilePath, true, Encoding.UTF8 );

                    // i. 로그인.
                    m_writerLog.WriteLine( GetLogPrefix( "로그인" ) );
                }
            }
        }

        /// <summary>
        /// 플레이 로그 처리되지 않은 데이터 파일 기록.
        /// </summary>
        public void ClosePlayLog()
        {
            if (m_writerLog != null)
            {
                m_writerLog.Close();
                m_writerLog.Dispose();
                // Reset to null so that OpenPlayLog can open the file again.
                m_writerLog = null;
            }
        }

        public void WriteLinePrefix( string argLogType, string argLogs )
        {
            // A line written before OpenPlayLog, or after closing, is dropped silently.
            if( m_writerLog == null )
            {
                return;
            }

            // The separator is ", ", so the log field starts with a space.
            m_writerLog.WriteLine("{0}, {1}", GetLogPrefix(argLogType), argLogs);
        }

        public void WriteLineCustom( string argLogs )
        {
            if( m_writerLog == null )
            {
                return;
            }

            // The empty prefix pads the common columns, which keeps custom text under the log
            // columns.
            m_writerLog.WriteLine(string.Format("{0}, {1}", m_szEmptyPrefix, argLogs));
        }

        /// <summary>
        /// 로그 쓰기.
        /// </summary>
        /// <param name="argLogType"></param>
        /// <param name="argLogs"></param>
        public static void LogLine( string argLogType, string argLogs )
        {
            // The static helpers drop the line when no instance exists.
            if( MonoSingleton< LogManager >.Instance == null )
            {
                return;
            }

            MonoSingleton< LogManager >.Instance.WriteLinePrefix( argLogType, argLogs );
        }

        public static void LogLine( string argLogs )
        {
            if( MonoSingleton< LogManager >.Instance == null )
            {
                return;
            }

            MonoSingleton< LogManager >.Instance.WriteLineCustom( argLogs );
        }

        /// <summary>
        /// 로그 쓰기 (서식 문자열)
        /// </summary>
        /// <param name="argFormat"></param>
        /// <param name="args"></param>
        public static void LogLineFormat( string argFormat, params object[] args )
        {
            // string.Format throws on a placeholder mismatch before anything is written.
            LogLine( string.Format( argFormat, args ) );
        }

        #region MonoBehaviour
        private void OnDestroy()
        {
            // Closing on destroy flushes buffered lines to the file.
            ClosePlayLog();
        }
        #endregion
    }
}
