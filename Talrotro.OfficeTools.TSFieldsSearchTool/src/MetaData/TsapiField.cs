/*
 * An immutable serializable field record holds a mnemonic, a description and a real-time flag, and
 * implements IField with them. Hashing, equality and the == and != operators all depend only on
 * the mnemonic, compared ordinally. Ordering compares mnemonics against another TsapiField or
 * against a plain string, and throws for any other argument. IsStatic is always the opposite of
 * IsRealTime. Apart from the mnemonic, description and the two real-time flags, every other IField
 * member returns a fixed value: zero, an empty string, false or null.
 */
using System;

using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.TSFieldsSearchTool.MetaData
{
    [Serializable]
    public sealed class TsapiField : IField, IComparable, IComparable<string>, IComparable<TsapiField>
	{
        #region Variables

        /// <summary>
        /// This one flag drives both IsRealTime and IsStatic, so every instance is exactly one of
        /// the two.
        /// </summary>
        private readonly bool isRealTime;
		private readonly string mnemonic;
		private readonly string description;

       
        #endregion

        #region Constructor

        /// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="mnemonic"></param>
		/// <param name="desc"></param>
		/// <param name="isRealTime"></param>
		public TsapiField(string mnemonic, string desc, bool isRealTime)
		{
			// The values are stored without validation; with a null mnemonic GetHashCode throws
			// NullReferenceException and ToString returns null.
			this.mnemonic = mnemonic;
			this.description = desc;
            this.isRealTime = isRealTime;
		}
		#endregion

        /// <summary>
        /// The hash uses only the mnemonic, matching Equals, so two instances that share a mnemonic
        /// but differ in description or real-time flag collapse into one entry in a hash set.
        /// </summary>
        public override int GetHashCode()
        {
            return Mnemonic.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // The check needs the exact runtime type, so an IField of another class with the same
            // mnemonic is never equal to this one.
            if (GetType() != obj.GetType())
            {
                return false;
            }
            TsapiField that = (TsapiField)obj;
            // The comparison is ordinal and case-sensitive, so "px" and "PX" are not equal.
            return string.Equals(Mnemonic, that.Mnemonic, StringComparison.Ordinal);
        }

        public override string ToString()
        {
            return Mnemonic;
        }

        /// <summary>
        /// This delegates to Equals, so == and Equals always agree; two null operands compare
        /// equal.
        /// </summary>
        public static bool operator ==(TsapiField f1, TsapiField f2)
        {
            // A null left operand equals only a null right operand.
            return (object)f1 == null ? (object)f2 == null : f1.Equals(f2);
        }

        public static bool operator !=(TsapiField f1, TsapiField f2)
        {
            return !(f1 == f2);
        }

        #region Interface IField members

        public string Mnemonic
        {
            get { return mnemonic; }
        }

		/// <summary>
		/// Description of field.
		/// </summary>
		public string Description 
		{
			get { return description; }
		}

        #region Relational operators

        public int CompareTo(TsapiField other)
        {
            // The comparison is ordinal, so uppercase sorts before lowercase ("Z" is 90, "a" is
            // 97). A null other throws NullReferenceException.
            return string.Compare(Mnemonic, other.Mnemonic, StringComparison.Ordinal);
        }

        public int CompareTo(string other)
        {
            // This overload uses the current culture rather than ordinal rules, so its order can
            // differ from the TsapiField overload; for example, culture rules usually put "a"
            // before "Z".
            return string.Compare(Mnemonic, other);
        }

        public int CompareTo(object other)
        {
            // A null argument, or one that is neither a string nor a TsapiField, throws
            // ArgumentException; the other two cases go to the typed overloads below.
            if (other == null || (!(other is string) && !(other is TsapiField)))
            {
                throw new ArgumentException(string.Format(
                    "Invalid type {0} passed to ApiField.CompareTo. MUST be either ApiField or string.",
                    other != null ? other.GetType().FullName : "null"));
            }
            if (other is string)
            {
                return CompareTo((string)other);
            }
            return CompareTo((TsapiField)other);
        }

        #endregion

        #region Unused methods

        /// <summary>
        /// From here on, only IsRealTime and IsStatic read instance state; the rest return
        /// constants.
        /// </summary>
        public int ApiReferenceId
        {
            get { return 0; }
        }

        public string CategoryName
        {
            get { return ""; }
        }

        public int DataType
        {
            get { return 0; }
        }

        public string ExtendedDescription
        {
            get { return ""; }
        }

        public FieldFunctionalApplicablilityMask FunctionalApplicability
        {
            get { return (FieldFunctionalApplicablilityMask)0; }
        }

        /// <summary>
        /// The array getters return null rather than empty arrays, so callers must check for null
        /// before iterating.
        /// </summary>
        public short[] GetCategoryIds()
        {
            return null;
        }
        
        public string[] GetCategoryNames()
        {
            return null;
        }
        
        public string[] GetObsoleteMnemonics()
        {
            return null;
        }
        
        public IField[] GetOverrides()
        {
            return null;
        }

        public bool IsBidAskOnlyFiltered
        {
            get { return false; }
        }
        
        public bool IsTalrotroVWAP
        {
            get { return false; }
        }
        
        public bool IsBulkData
        {
            get { return false; }
        }
        
        public bool IsConditionCode
        {
            get { return false; }
        }
        
        public bool IsCustomVWAP
        {
            get { return false; }
        }
        
        public bool IsGreek
        {
            get { return false; }
        }
        
        public bool IsHeader
        {
            get { return false; }
        }
        
        public bool IsHistorical
        {
            get { return false; }
        }
        
        public bool IsIntraday
        {
            get { return false; }
        }
        
        public bool IsMarketDefinedVWAP
        {
            get { return false; }
        }
        
        public bool IsMarketDepth
        {
            get { return false; }
        }
        
        /// <summary>
        /// This returns false for every market mask.
        /// </summary>
        public bool IsMarketValid(FieldMarketApplicabilityMask market)
        {
            return false;
        }
        
        public bool IsObsolete
        {
            get
            {
                return false;
            }
        }
        
        public bool IsRealTime
        {
            get
            {
                return isRealTime;
            }
        }

        public bool IsStatic
        {
            get
            {
                // This is the exact complement of IsRealTime.
                return !isRealTime;
            }
        }
        
        public FieldMarketApplicabilityMask MarketApplicability
        {
            get
            {
                return (FieldMarketApplicabilityMask)0;
            }
        }
        #endregion
        #endregion
    }
}
