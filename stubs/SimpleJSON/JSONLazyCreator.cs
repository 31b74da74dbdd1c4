// Stands in for SimpleJSON's JSONLazyCreator: the node a missing key or index gives; equals null, reads as empty, and setting a value through it adds that value to its parent.
namespace SimpleJSON
{
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
            m_Key = null;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private void Set(JSONNode aVal)
        {
            // Once a value is set, a later set through the same node does nothing here;
            // SimpleJSON's JSONLazyCreator has no such check and throws on its cleared parent.
            if (m_Node == null)
            {
                return;
            }
            if (m_Key == null)
            {
                m_Node.Add(aVal);
            }
            else
            {
                m_Node.Add(m_Key, aVal);
            }
            m_Node = null;
        }

        internal override bool IsNullLike
        {
            get { return true; }
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set
            {
                JSONArray tmp = new JSONArray();
                tmp.Add(value);
                Set(tmp);
            }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set
            {
                JSONClass tmp = new JSONClass();
                tmp.Add(aKey, value);
                Set(tmp);
            }
        }

        public override string Value
        {
            get { return ""; }
            set { Set(new JSONData(value)); }
        }

        internal override void SetScalar(string text, Kind kind)
        {
            Set(new JSONData(text, kind));
        }

        public override void Add(JSONNode aItem)
        {
            JSONArray tmp = new JSONArray();
            tmp.Add(aItem);
            Set(tmp);
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            JSONClass tmp = new JSONClass();
            tmp.Add(aKey, aItem);
            Set(tmp);
        }

        public override string ToString()
        {
            return "";
        }
    }
}
