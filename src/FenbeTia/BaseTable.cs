/*
 * Two generic bases load a JSON array of rows from a resource file into a static dictionary shared
 * by one concrete row type, keyed by Type in one base and by the overridable Id in the other. The
 * self-referencing constraint gives each concrete TValue its own s_table, because static fields
 * exist once per closed generic type. LoadTable reads the text, deserializes TValue[] and builds
 * the dictionary. If reading or parsing fails, it logs the error and keeps any earlier table, or
 * creates an empty one. Lookups need LoadTable to have run first, since GetTableDataInternal reads
 * s_table directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// 리소스 테이블 베이스 타입
    /// </summary>
    public class TableBaseType<TKey, TValue> where TValue : TableBaseType<TKey, TValue>
    {
        protected static IDictionary<TKey, TValue> s_table;

        public TableBaseType() { }

        public TKey Type { get; private set; }

        public static void LoadTable(string fileName, bool argEncrypted = false)
        {
            string loadString = NResourceManager.LoadFileFromResources(fileName, argEncrypted);
            if (string.IsNullOrEmpty(loadString)) {
                DebugEmpty.LogErrorFormat("{0}.Load({1}, {2}) is failed - loading failed", typeof(TValue).Name, fileName, argEncrypted);
            }
            else {
                var goods = JsonHelper.DeserializeObject<TValue[]>(loadString);
                if (goods == null) {
                    DebugEmpty.LogErrorFormat("{0}.Load({1}, {2}) is failed - parsing failed", typeof(TValue).Name, fileName, argEncrypted);
                }
                else {
                    // ToDictionary throws if two rows share a Type, so keys must be unique. The
                    // exception leaves LoadTable uncaught.
                    s_table = goods.ToDictionary(c => c.Type, c => c);
                }
            }

            // load가 실패해도 테이블은 빈 테이블이 있어야 함
            if (s_table == null) {
                // Lookups on an empty table then find nothing instead of failing on a null table.
                s_table = new Dictionary<TKey, TValue>();
            }
        }

        public static string ReplaceSeparatorChar( string path)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;
            // For example, "tables/Shop.json" becomes "tables\Shop.json" where the separator is a
            // backslash. It stays unchanged where the separator is already '/'.
            return path.Replace('/', Path.DirectorySeparatorChar);
        }
    }


    /// <summary>
    /// ID를 외부로 노출하는 버전
    /// id가 TKey라는 뜻으로 Table의 Type대신 Id를 노출한다
    /// </summary>
    public class TableBaseId<TKey, TValue> where TValue : TableBaseId<TKey, TValue>
    {
        protected static IDictionary<TKey, TValue> s_table;

        public TableBaseId() { }

        public virtual TKey Id { get; protected set; }

        protected static TValue GetTableDataInternal(TKey argKey)
        {
            TValue table = null;
            // TryGetValue leaves table null when the key is absent, so an unknown id returns null.
            s_table.TryGetValue(argKey, out table);
            return table;
        }

        public static void LoadTable(string fileName, bool argEncrypted = false)
        {
            string loadString = NResourceManager.LoadFileFromResources(fileName, argEncrypted);
            if (string.IsNullOrEmpty(loadString)) {
                DebugEmpty.LogErrorFormat("{0}.Load({1}, {2}) is failed - loading failed", typeof(TValue).Name, fileName, argEncrypted);
            }
            else {
                var goods = JsonHelper.DeserializeObject<TValue[]>(loadString);
                if (goods == null) {
                    DebugEmpty.LogErrorFormat("{0}.Load({1}, {2}) is failed - parsing failed", typeof(TValue).Name, fileName, argEncrypted);
                }
                else {
                    // The key is the virtual Id, so a subclass override decides which field keys
                    // the table.
                    s_table = goods.ToDictionary(c => c.Id, c => c);
                }
            }

            // load가 실패해도 테이블은 빈 테이블이 있어야 함
            if (s_table == null) {
                s_table = new Dictionary<TKey, TValue>();
            }
        }
    }
}
