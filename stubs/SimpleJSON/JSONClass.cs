// Stands in for SimpleJSON's JSONClass: a JSON object, its keys kept in the order they were added.
using System;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private List<string> m_Keys = new List<string>();
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        /// <summary>A missing key gives a node that equals null; setting it adds the key.</summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (aKey != null && m_Dict.TryGetValue(aKey, out node))
                {
                    return node;
                }
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        /// <summary>The value at a position in key order; out of range gives a node that equals null.</summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_Keys.Count)
                {
                    return new JSONLazyCreator(this);
                }
                return m_Dict[m_Keys[aIndex]];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_Keys.Count)
                {
                    return;
                }
                m_Dict[m_Keys[aIndex]] = value;
            }
        }

        public override int Count
        {
            get { return m_Keys.Count; }
        }

        /// <summary>Adds or replaces a key; an empty key gets a fresh unique one.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            if (string.IsNullOrEmpty(aKey))
            {
                aKey = Guid.NewGuid().ToString();
            }
            if (!m_Dict.ContainsKey(aKey))
            {
                m_Keys.Add(aKey);
            }
            m_Dict[aKey] = aItem;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{");
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                JSONNode node = m_Dict[m_Keys[i]];
                sb.Append(Quote(m_Keys[i])).Append(':').Append(ReferenceEquals(node, null) ? "null" : node.ToString());
            }
            sb.Append('}');
            return sb.ToString();
        }
    }
}
