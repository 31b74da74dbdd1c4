// Stands in for SimpleJSON's JSONNode: the base of every JSON value, with its indexers, typed reads and the null-like missing key.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        // What a scalar's text stands for, so it is written back as the same JSON kind.
        internal enum Kind { String, Number, Bool, Null }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public virtual void Add(JSONNode aItem)
        {
            Add("", aItem);
        }

        // A missing key's node and a JSON null compare equal to null.
        internal virtual bool IsNullLike
        {
            get { return false; }
        }

        // Sets a scalar of the given kind; the base only keeps the text.
        internal virtual void SetScalar(string text, Kind kind)
        {
            Value = text;
        }

        /// <summary>The text as a whole number; 0 when it is not one (a decimal is cut to its whole part).</summary>
        public virtual int AsInt
        {
            get
            {
                string text = Value;
                int v;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                {
                    return v;
                }
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d > int.MinValue && d < int.MaxValue)
                {
                    return (int)d;
                }
                return 0;
            }
            set { SetScalar(value.ToString(CultureInfo.InvariantCulture), Kind.Number); }
        }

        /// <summary>The text as a number; 0 when it is not one.</summary>
        public virtual float AsFloat
        {
            get
            {
                float v;
                if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    return v;
                }
                return 0.0f;
            }
            set { SetScalar(value.ToString("R", CultureInfo.InvariantCulture), Kind.Number); }
        }

        /// <summary>"true"/"false" as written; any other non-empty text is true, an empty one false.</summary>
        public virtual bool AsBool
        {
            get
            {
                string text = Value;
                bool v;
                if (bool.TryParse(text, out v))
                {
                    return v;
                }
                return !string.IsNullOrEmpty(text);
            }
            set { SetScalar(value ? "true" : "false", Kind.Bool); }
        }

        /// <summary>This node when it is an array, else null.</summary>
        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        /// <summary>The node written as JSON text.</summary>
        public override string ToString()
        {
            return "";
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
            JSONNode bNode = b as JSONNode;
            bool bNull = ReferenceEquals(b, null) || (!ReferenceEquals(bNode, null) && bNode.IsNullLike);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        internal static string Quote(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length + 2);
            sb.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }
    }
}
