using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.Util.Api
{
    /// <summary>
    /// Stores the fields returned by the Talrotro API GetFieldList call
    /// </summary>
    [Serializable]
    public sealed class Field : IComparable, IComparable<Field>
    {
        private readonly IField _iField;

        /// <summary>
        /// Initializes a new instance of the <see cref="Field"/> class.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="mnemonic">The mnemonic.</param>
        /// <param name="categoryName">Name of the category.</param>
        /// <param name="isHistorical">if set to <c>true</c> [is historical].</param>
        /// <param name="isRealtime">if set to <c>true</c> [is realtime].</param>
        /// <param name="isStatic">if set to <c>true</c> [is static].</param>
        /// <param name="isIntraday">if set to <c>true</c> [is intraday].</param>
        /// <param name="isHeader">if set to <c>true</c> [is header].</param>
        /// <param name="isMarketDepth">if set to <c>true</c> [is market depth].</param>
        /// <param name="isGreek">if set to <c>true</c> [is greek].</param>
        /// <param name="isConditionCode">if set to <c>true</c> [is condition code].</param>
        /// <param name="isBidAskFiltered">if set to <c>true</c> [is bid ask filtered].</param>
        /// <param name="isTalrotroVWAP">if set to <c>true</c> [is talrotro VWAP].</param>
        /// <param name="isMarketDefinedVWAP">if set to <c>true</c> [is market defined VWAP].</param>
        /// <param name="isDeprecated">if set to <c>true</c> [is deprecated].</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="marketApplicability">The market applicability.</param>
        /// <param name="description">The description.</param>
        /// <param name="extendedDescription">The extended description.</param>
        public Field(Int32 reference, string mnemonic, string categoryName,
            bool isHistorical, bool isRealtime, bool isStatic, bool isIntraday, 
            bool isHeader, bool isMarketDepth, bool isGreek, bool isConditionCode,
            bool isBidAskFiltered, bool isTalrotroVWAP, bool isMarketDefinedVWAP,
            bool isDeprecated, int dataType, int marketApplicability, 
            string description, string extendedDescription)
        {
            // A field built from values always wraps an ArtificialField. The internal constructor
            // wraps any IField.
            this._iField = new ArtificialField(reference, mnemonic, categoryName,
                isHistorical, isRealtime, isStatic, isIntraday,
                isHeader, isMarketDepth, isGreek, isConditionCode,
                isBidAskFiltered, isTalrotroVWAP, isMarketDefinedVWAP,
                isDeprecated, dataType, marketApplicability, description, extendedDescription);
        }
        
        internal Field(IField iField)
        {
            this._iField = iField;
        }

        /// <summary>
        /// The values are single bits, so they can be tested against the applicability mask with a
        /// bitwise AND.
        /// </summary>
        public enum Market
        {
            Comdty = 2,
            Equity = 4,
            Muni = 8,
            Pfd = 16,
            Client = 32,
            MMkt = 64,
            Govt = 128,
            Corp = 256,
            Index = 512,
            Curncy = 1024,
            Mtge = 2048
        }
        
        /// <summary>
        /// The value is truncated to short and then sign-extended, so a mask with bit 15 set comes
        /// back negative.
        /// </summary>
        public int MarketApplicability
        {
            get { return (short)_iField.MarketApplicability; }
        }

        /// <summary>
        /// Gets the field mnemonic. Alphanumeric. - Example PX_MID
        /// </summary>
        /// <value>The mnemonic.</value>
        public string Mnemonic
        {
            get { return _iField.Mnemonic; }
        }

        /// <summary>
        /// Gets the field reference. 32 bit integer. - Example 0x00C0
        /// </summary>
        /// <value>The field reference.</value>
        public Int32 FieldReference
        {
            get { return _iField.ApiReferenceId; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is valid to use on the SAPI GetReferenceData call.
        /// </summary>
        /// <value><c>true</c> if this instance is header; otherwise, <c>false</c>.</value>
        public bool IsHeader
        {
            get { return _iField.IsHeader; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid to use on the SAPI GetHistoricalData call.
        /// </summary>
        /// <value><c>true</c> if this instance is historical; otherwise, <c>false</c>.</value>
        public bool IsHistorical
        {
            get { return _iField.IsHistorical; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid to use on the SAPI SubscribeExample call.
        /// </summary>
        /// <value><c>true</c> if this instance is real time; otherwise, <c>false</c>.</value>
        public bool IsRealTime
        {
            get { return _iField.IsRealTime; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is valid on the SubscribeExample and SAPI GetReferenceData calls.
        /// </summary>
        /// <value><c>true</c> if this instance is static; otherwise, <c>false</c>.</value>
        public bool IsStatic
        {
            get { return _iField.IsStatic; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid on the SubscribeExample and SAPI GetIntradayData calls.
        /// </summary>
        /// <value><c>true</c> if this instance is intraday; otherwise, <c>false</c>.</value>
        public bool IsIntraday
        {
            get { return _iField.IsIntraday; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid for use on the SAPI GetReferenceData call.
        /// </summary>
        /// <value><c>true</c> if this instance is bulk data; otherwise, <c>false</c>.</value>
        public bool IsBulkData
        {
            get { return _iField.IsBulkData; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is deprecated.
        /// </summary>
        /// <value><c>true</c> if this instance is deprecated; otherwise, <c>false</c>.</value>
        public bool IsDeprecated
        {
            get { return _iField.IsObsolete; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is market depth.
        /// </summary>
        /// <value><c>true</c> if this instance is market depth; otherwise, <c>false</c>.</value>
        public bool IsMarketDepth
        {
            get { return _iField.IsMarketDepth; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance is a greek
        /// </summary>
        /// <value><c>true</c> if this instance is greek; otherwise, <c>false</c>.</value>
        public bool IsGreek
        {
            get { return _iField.IsGreek; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a condition code.
        /// </summary>
        /// <value><c>true</c> if this instance is condition code; otherwise, <c>false</c>.</value>
        public bool IsConditionCode
        {
            get { return _iField.IsConditionCode; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is bid ask only filtered.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is bid ask only filtered; otherwise, <c>false</c>.
        /// </value>
        public bool IsBidAskOnlyFiltered
        {
            get { return _iField.IsBidAskOnlyFiltered; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a custom VWAP.
        /// </summary>
        /// <value><c>true</c> if this instance is custom VWAP; otherwise, <c>false</c>.</value>
        public bool IsCustomVWAP
        {
            get { return _iField.IsCustomVWAP; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is Talrotro-calculated VWAP
        /// </summary>
        /// <value><c>true</c> if this instance is Talrotro VWAP; otherwise, <c>false</c>.</value>
        public bool IsTalrotroVWAP
        {
            get { return _iField.IsTalrotroVWAP; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is market-calculated VWAP.
        /// </summary>
        /// <value><c>true</c> if this instance is market defined VWAP; otherwise, <c>false</c>.</value>
        public bool IsMarketDefinedVWAP
        {
            get { return _iField.IsMarketDefinedVWAP; }
        }
        
        /// <summary>
        /// Gets the obsolete mnemonic.
        /// </summary>
        /// <value>The obsolete mnemonic.</value>
        public string[] ObsoleteMnemonics
        {
            get { return _iField.GetObsoleteMnemonics(); }
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>The type of the data.</value>
        public int DataType
        {
            get { return _iField.DataType; }
        }

        /// <summary>
        /// Gets the override fields.
        /// </summary>
        /// <value>The override fields.</value>
        [Browsable(false)]
        public Field[] OverrideFields
        {
            get
            {
                IField[] iFields = _iField.GetOverrides();
                // If the wrapped field has no overrides, the result is null rather than an empty
                // array.
                if (iFields == null)
                {
                    return null;
                }

                Field[] fields = new Field[iFields.Length];
                for (int i = 0; i < fields.Length; i++)
                {
                    fields[i] = new Field(iFields[i]);
                }

                return fields;
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return _iField.Description; }
        }

        /// <summary>
        /// Gets the name of the category.
        /// </summary>
        public string CategoryName
        {
            get { return _iField.CategoryName; }
        }

        /// <summary>
        /// Gets the extended description.
        /// </summary>
        /// <value>The extended description.</value>
        [Browsable(false)]
        public string ExtendedDescription
        {
            get { return _iField.ExtendedDescription; }
        }

        /// <summary>
        /// Text comes from the wrapped IField. ArtificialField does not override ToString, so it
        /// gives its type name.
        /// </summary>
        public override string ToString()
        {
            return _iField.ToString();
        }
        
        /// <summary>
        /// Determines whether [is market valid] [the specified market].
        /// </summary>
        /// <param name="market">The market.</param>
        public bool IsMarketValid(Market market)
        {
            // True if the market's bit is present in the field's applicability mask. With Comdty =
            // 2, a mask of 6 matches Comdty and Equity, but not Muni.
            if (((short)market & (short)_iField.MarketApplicability) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Serializes the fieldId to a network, writer that implements EndOrderWriter
        /// </summary>
        /// <param name="writer"></param>
        public void SerializeFieldIdentifier(NetworkOrderWriter writer)
        {
            ((BinaryWriter)writer).Write(FieldReference);
            // Flushes so the reference is sent out at once rather than left in the writer's
            // buffer.
            writer.Flush();
        }

        /// <summary>
        /// Serializes to an XML element.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void SerializeToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("Field");
            // The reference is written as hex, padded to at least four digits. A reference of 192
            // gives "0x00C0".
            writer.WriteAttributeString("id", String.Format("0x{0:X4}", FieldReference));
            writer.WriteAttributeString("name", this.Mnemonic);
            writer.WriteEndElement();
        }

        public override int GetHashCode()
        {
            // Identity is the mnemonic alone, compared ordinally. Two fields with the same
            // mnemonic and different references are equal.
            return Mnemonic.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            Field other = obj as Field;

            return other != null && String.Equals(Mnemonic, other.Mnemonic, StringComparison.Ordinal);
        }

        public static bool operator ==(Field a1, Field a2)
        {
            return Object.Equals(a1, a2);
        }

        public static bool operator !=(Field a1, Field a2)
        {
            return (a1 == a2) == false;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            Field other = obj as Field;
            if (other != null)
            {
                // This ordering uses the current culture, while Equals is ordinal, so sort order
                // and equality can disagree on case or accents.
                return this.Mnemonic.CompareTo(other.Mnemonic);
            }

            throw new ArgumentException("Attempting to sort object that is not a Field.");
        }

        public int CompareTo(Field other)
        {
            // A null sorts before any field.
            if (other == null)
            {
                return 1;
            }

            return this.Mnemonic.CompareTo(other.Mnemonic);
        }

        #endregion
    }
}
