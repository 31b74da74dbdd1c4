// Stands in for SimpleJSON's JSONData: a scalar (string, number, bool or null) kept as its text.
using System.Globalization;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private string m_Data;
        private Kind m_Kind;

        public JSONData(string aData)
        {
            m_Data = aData ?? "";
            m_Kind = Kind.String;
        }

        public JSONData(float aData)
        {
            AsFloat = aData;
        }

        public JSONData(double aData)
        {
            SetScalar(aData.ToString("R", CultureInfo.InvariantCulture), Kind.Number);
        }

        public JSONData(bool aData)
        {
            AsBool = aData;
        }

        public JSONData(int aData)
        {
            AsInt = aData;
        }

        internal JSONData(string text, Kind kind)
        {
            SetScalar(text, kind);
        }

        public override string Value
        {
            get { return m_Data; }
            set
            {
                m_Data = value ?? "";
                m_Kind = Kind.String;
            }
        }

        internal override bool IsNullLike
        {
            get { return m_Kind == Kind.Null; }
        }

        internal override void SetScalar(string text, Kind kind)
        {
            m_Data = kind == Kind.Null ? "" : (text ?? "");
            m_Kind = kind;
        }

        public override bool AsBool
        {
            get
            {
                // A number is true when it is not zero.
                if (m_Kind == Kind.Number)
                {
                    // Here a number such as 0 reads as false; in SimpleJSON any text other than
                    // true or false that is not empty reads as true.
                    return AsFloat != 0.0f;
                }
                return base.AsBool;
            }
            set { base.AsBool = value; }
        }

        /// <summary>
        /// Numbers and bools are written bare and the null kind as null here; SimpleJSON's JSONData
        /// quotes every value as a string.
        /// </summary>
        public override string ToString()
        {
            switch (m_Kind)
            {
                case Kind.Number: return m_Data;
                case Kind.Bool: return m_Data;
                case Kind.Null: return "null";
                default: return Quote(m_Data);
            }
        }
    }
}
