/*
 * Implements IField entirely from constructor arguments held in private fields. Two values are
 * derived: IsBulkData comes from the data type, and two mnemonics force their VWAP flag on. The
 * list getters return null and FunctionalApplicability is always None. The Serializable attribute
 * lets instances go through .NET serialization with all these fields.
 */
using System;
using System.ComponentModel;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.Util.Api
{
    /// <summary>
    /// An IField filled from explicit values rather than from a loaded field list, so it has no
    /// categories, overrides or obsolete names.
    /// </summary>
    [Serializable]
    internal class ArtificialField : IField, IComparable
    {
        private string _mnemonic = "";
        private int _dataType = 0;
        private Int32 _reference = 0;
        private bool _isHeader;
        private bool _isRealtime;
        private bool _isHistorical;
        private bool _isBulkData;
        private bool _isStaticData;
        private bool _isIntraday;
        private bool _isMarketDepth;
        private bool _isGreek;
        private bool _isConditionCode;
        private bool _isBidAskOnlyFiltered;
        private bool _isDeprecated;
        private bool _isTalrotroVWAP;
        private bool _isMarketDefinedVWAP;
        private int _marketApplicability;
        private string _categoryName = "";
        private string _description = "";
        private string _extendedDescription = "";

        /// <summary>
        /// The parameter order differs from the field order: isHistorical comes before isRealtime,
        /// and isBidAskFiltered feeds _isBidAskOnlyFiltered. With this many adjacent bools, named
        /// arguments guard against swapped flags. categoryName is kept, but GetCategoryNames still
        /// returns null.
        /// </summary>
        public ArtificialField(
            int reference,
            string mnemonic,
            string categoryName,
            bool isHistorical,
            bool isRealtime,
            bool isStatic,
            bool isIntraday,
            bool isHeader,
            bool isMarketDepth,
            bool isGreek,
            bool isConditionCode,
            bool isBidAskFiltered,
            bool isTalrotroVWAP,
            bool isMarketDefinedVWAP,
            bool isDeprecated,
            int dataType,
            int marketApplicability,
            string description,
            string extendedDescription
            )
        {
            _reference = reference;
            _mnemonic = mnemonic;
            _categoryName = categoryName;
            _isHistorical = isHistorical;
            _isRealtime = isRealtime;
            _isStaticData = isStatic;
            _isIntraday = isIntraday;
            _isHeader = isHeader;
            _isMarketDepth = isMarketDepth;
            _isGreek = isGreek;
            _isConditionCode = isConditionCode;
            _isBidAskOnlyFiltered = isBidAskFiltered;
            _isTalrotroVWAP = isTalrotroVWAP;
            _isMarketDefinedVWAP = isMarketDefinedVWAP;
            _isDeprecated = isDeprecated;
            _dataType = dataType;
            _marketApplicability = marketApplicability;
            _description = description;
            _extendedDescription = extendedDescription;
            
            // Bulk data is derived from data type 8. It cannot be passed in directly.
            _isBulkData = (this.DataType == 8);
            // These mnemonics force their VWAP flag on whatever was passed in, but they never
            // clear it.
            if (_mnemonic == "VWAP")
            {
                // The comparison is ordinal and case-sensitive: "VWAP" with isTalrotroVWAP false
                // ends up true, but "vwap" keeps whatever was passed.
                _isTalrotroVWAP = true;
            }
            if (_mnemonic == "MARKET_DEFINED_VWAP_REALTIME")
            {
                _isMarketDefinedVWAP = true;
            }
        }
        public string Mnemonic 
	    {
		    get
		    { 
			    return _mnemonic;
		    }
	    }
        /// <summary>
        /// Example: a stored 0x12345 becomes 0x2345. A stored 0x8000 turns into the negative short
        /// -32768 before the enum cast.
        /// </summary>
        public FieldMarketApplicabilityMask MarketApplicability
        {
            // Only the low 16 bits of the stored int reach the mask.
            get { return (FieldMarketApplicabilityMask)(short)_marketApplicability; }
        }

        /// <summary>
        /// The constructor takes no functional applicability, so this is None for every instance.
        /// </summary>
        public FieldFunctionalApplicablilityMask FunctionalApplicability
        {
            get { return FieldFunctionalApplicablilityMask.None; }
        }
        public int DataType 
	    {
		    get 
		    { 
			    return _dataType;
		    }
	    }
        /// <summary>
        /// Reports the isDeprecated argument, while GetObsoleteMnemonics still returns null.
        /// </summary>
        public bool IsObsolete
        {
            get { return _isDeprecated; }
        }

        /// <summary>
        /// The category is available only as this name; GetCategoryIds and GetCategoryNames return
        /// null even when a name was given.
        /// </summary>
        public string CategoryName
        {
            get { return _categoryName; }
        }

        /// <summary>
        /// This and the other list getters return null, not empty arrays, so callers must check for
        /// null.
        /// </summary>
        public short[] GetCategoryIds()
        {
            return null;
        }

        public string[] GetCategoryNames()
        {
            return null;
        }

        public string Description
        {
            get { return _description; }
        }

        public string ExtendedDescription
        {
            get { return _extendedDescription; }
        }

        public IField[] GetOverrides()
        {
            return null;
        }

        public string[] GetObsoleteMnemonics()
        {
            return null;
        }

        public bool IsHeader
        {
            get { return _isHeader; }
        }

        /// <summary>
        /// The reference argument is returned unchanged.
        /// </summary>
        public int ApiReferenceId
        {
            get { return _reference; }
        }

        public bool IsHistorical
        {
            get { return _isHistorical; }
        }

        public bool IsRealTime
        {
            get { return _isRealtime; }
        }

        public bool IsStatic
        {
            get { return _isStaticData; }
        }

        public bool IsIntraday
        {
            get { return _isIntraday; }
        }

        /// <summary>
        /// No constructor parameter sets this; it is true only when the data type passed in is 8.
        /// </summary>
        public bool IsBulkData
        {
            get { return _isBulkData; }
        }

        public bool IsMarketDepth
        {
            get { return _isMarketDepth; }
        }

        public bool IsGreek
        {
            get { return _isGreek; }
        }

        public bool IsConditionCode
        {
            get { return _isConditionCode; }
        }

        public bool IsBidAskOnlyFiltered
        {
            get { return _isBidAskOnlyFiltered; }
        }

        /// <summary>
        /// True when either VWAP flag is set, including a flag forced on by the mnemonic.
        /// </summary>
        public bool IsCustomVWAP
        {
            get { return _isTalrotroVWAP || _isMarketDefinedVWAP; }
        }

        public bool IsTalrotroVWAP
        {
            get { return _isTalrotroVWAP; }
        }

        public bool IsMarketDefinedVWAP
        {
            get { return _isMarketDefinedVWAP; }
        }

        public bool IsMarketValid(FieldMarketApplicabilityMask market)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
