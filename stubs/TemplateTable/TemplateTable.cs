// Stand-in for the TemplateTable library that the game's data classes use (not the original): a table
// read from a JSON array of row objects, keyed by each row's "Id", kept in key order. With delayed
// loading a row is deserialized on first access.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TemplateTable
{
    public class TemplateTable<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>> where TValue : class
    {
        readonly SortedDictionary<TKey, Lazy<TValue>> m_Rows = new SortedDictionary<TKey, Lazy<TValue>>();

        public int Count { get { return m_Rows.Count; } }
        public IEnumerable<TKey> Keys { get { return m_Rows.Keys; } }
        public IEnumerable<TValue> Values { get { return m_Rows.Values.Select(row => row.Value); } }

        public TValue this[TKey key] { get { return m_Rows[key].Value; } }

        public bool ContainsKey(TKey key) { return m_Rows.ContainsKey(key); }

        public void Load(TemplateTableJsonLoader<TKey, TValue> loader)
        {
            foreach (var row in loader.Read())
            {
                if (m_Rows.ContainsKey(row.Key))
                    throw new ArgumentException("Duplicate Id " + row.Key + " in table of " + typeof(TValue).Name);
                m_Rows.Add(row.Key, row.Value);
            }
        }

        public List<KeyValuePair<TKey, TValue>> ToList() { return this.Select(p => p).ToList(); }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return m_Rows.Select(p => new KeyValuePair<TKey, TValue>(p.Key, p.Value.Value)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TemplateTableJsonLoader<TKey, TValue> where TValue : class
    {
        readonly JsonReader m_Reader;
        readonly JsonSerializer m_Serializer;
        readonly bool m_DelayedLoad;

        public TemplateTableJsonLoader(JsonReader reader, JsonSerializer serializer, bool delayedLoad)
        {
            m_Reader = reader;
            m_Serializer = serializer;
            m_DelayedLoad = delayedLoad;
        }

        internal IEnumerable<KeyValuePair<TKey, Lazy<TValue>>> Read()
        {
            var rows = JArray.Load(m_Reader);
            foreach (JObject row in rows)
            {
                var key = row["Id"].ToObject<TKey>(m_Serializer);
                var value = new Lazy<TValue>(() => row.ToObject<TValue>(m_Serializer));
                if (!m_DelayedLoad) { var _ = value.Value; }
                yield return new KeyValuePair<TKey, Lazy<TValue>>(key, value);
            }
        }
    }
}
