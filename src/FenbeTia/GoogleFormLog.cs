/*
 * Posts one row of values to a web form. The constructor and AddField build an ordered list of
 * numeric field IDs. CoPost pairs each ID with the value at the same index and sends them as
 * "entry.<id>" fields in a single POST. CoPost is an iterator, so the request is only made while a
 * caller drives it as a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// 구글폼에 실시간으로 로그를 남기는 클래스.
    /// 구글폼은 https://www.google.com/forms/about/ 폼을 만들어서 application에서 바로 POST하면 됨.
    /// 주의: 폼 내에 항목순서가 바뀌면 fieldid도 바뀜.
    /// </summary>
    public class GoogleFormLog
    {
        private string m_szUrl = string.Empty;
        private List<int> m_lstFieldIDs = new List<int>();

        public GoogleFormLog(string argUrl, params int[] argFieldIDs)
        {
            m_szUrl = argUrl;
            if (argFieldIDs != null)
            {
                for (int i = 0, max = argFieldIDs.Length; i < max; i++)
                {
                    m_lstFieldIDs.Add(argFieldIDs[i]);
                }
            }
        }
        public void AddField(int argID)
        {
            m_lstFieldIDs.Add(argID);
        }
        public IEnumerator CoPost(params string[] argValues)
        {
            WWWForm form = new WWWForm();
            // The loop runs over the registered IDs, not the values, so values beyond the ID count
            // are never sent.
            for (int i = 0, max = m_lstFieldIDs.Count; i < max; i++)
            {
                form.AddField("entry." + m_lstFieldIDs[i], argValues.SafeGetAt(i, string.Empty));
            }
            byte[] rawData = form.data;
            WWW www = new WWW(m_szUrl, rawData); // POST
            yield return www;
        }
    }
}//!FenbeTia
