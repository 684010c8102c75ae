// Stand-in for SimpleJson's JsonObject: an ordered string→object dictionary; ToString() gives its JSON.
using System.Collections;
using System.Collections.Generic;

namespace SimpleJson
{
    public class JsonObject : IDictionary<string, object>
    {
        private readonly Dictionary<string, object> members = new Dictionary<string, object>();
        private readonly List<string> order = new List<string>();

        public JsonObject()
        {
        }

        /// <summary>Missing key throws KeyNotFoundException, as a Dictionary does; set adds or replaces.</summary>
        public object this[string key]
        {
            get { return members[key]; }
            set
            {
                if (!members.ContainsKey(key))
                {
                    order.Add(key);
                }
                members[key] = value;
            }
        }

        public int Count { get { return order.Count; } }
        public bool IsReadOnly { get { return false; } }
        /// <summary>
        /// Keys gives a copy of the key list, unlike SimpleJson, whose Keys is the inner
        /// dictionary's own live key collection.
        /// </summary>
        public ICollection<string> Keys { get { return order.ToArray(); } }

        public ICollection<object> Values
        {
            get
            {
                List<object> values = new List<object>(order.Count);
                foreach (string key in order)
                {
                    values.Add(members[key]);
                }
                return values;
            }
        }

        public void Add(string key, object value)
        {
            members.Add(key, value);
            order.Add(key);
        }

        public void Add(KeyValuePair<string, object> item)
        {
            Add(item.Key, item.Value);
        }

        public bool ContainsKey(string key)
        {
            return members.ContainsKey(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            return members.TryGetValue(key, out value);
        }

        public bool Remove(string key)
        {
            if (!members.Remove(key))
            {
                return false;
            }
            order.Remove(key);
            return true;
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            object value;
            return members.TryGetValue(item.Key, out value) && Equals(value, item.Value);
        }

        public void Clear()
        {
            members.Clear();
            order.Clear();
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<string, object> pair in this)
            {
                array[arrayIndex++] = pair;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Enumeration runs over a copy of the keys, so adding or removing members meanwhile
            // does not throw, unlike SimpleJson, whose enumerator is the inner Dictionary's and
            // throws InvalidOperationException.
            foreach (string key in order.ToArray())
            {
                yield return new KeyValuePair<string, object>(key, members[key]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return SimpleJson.SerializeObject(this);
        }
    }
}
