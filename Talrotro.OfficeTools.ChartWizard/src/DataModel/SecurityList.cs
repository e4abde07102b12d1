/*
 * Keeps the wizard's picked securities in insertion order and announces every change to them.
 * SecurityList owns its inner list: readers get a copy through Securities, and only Add and Remove
 * change it, each raising Changed so subscribers such as the controller can react. FakeField
 * answers for a field when only its mnemonic is known. FundamentalsLayoutOptionsModel only names a
 * report direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.Util.Api.DataTypes;

namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>The securities picked in the wizard, in order; every change raises Changed.</summary>
    public class SecurityList
    {
        private readonly List<Security> _securities = new List<Security>();

        public event EventHandler Changed;

        /// <summary>
        /// A new array on each read, so callers cannot change the list without Changed firing;
        /// repeated reads in a loop allocate each time.
        /// </summary>
        public Security[] Securities { get { return _securities.ToArray(); } }

        public bool Empty() { return _securities.Count == 0; }

        /// <summary>
        /// No duplicate check here; callers such as the picker test Securities first. Changed is
        /// raised after the item is in place.
        /// </summary>
        public void Add(Security security)
        {
            _securities.Add(security);
            OnChanged();
        }

        public void Remove(Security security)
        {
            // List.Remove drops only the first equal entry and returns false when there is none,
            // so Changed fires only for a real removal.
            if (_securities.Remove(security))
                OnChanged();
        }

        private void OnChanged()
        {
            EventHandler handler = Changed;
            // Local copy, so an unsubscribe between the test and the call cannot leave a null
            // delegate.
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>A field known only by its mnemonic (read back from a chart).</summary>
    public class FakeField : IField
    {
        /// <summary>
        /// Every answer except Mnemonic is a fixed value. The descriptions echo the mnemonic, the
        /// field reports itself as historical only, and IsMarketValid accepts any market, so market
        /// filters never drop it.
        /// </summary>
        public FakeField(string mnemonic) { Mnemonic = mnemonic; }

        public string Mnemonic { get; private set; }
        public int ApiReferenceId { get { return 0; } }
        public FieldMarketApplicabilityMask MarketApplicability { get { return default(FieldMarketApplicabilityMask); } }
        public FieldFunctionalApplicablilityMask FunctionalApplicability { get { return default(FieldFunctionalApplicablilityMask); } }
        public int DataType { get { return 0; } }
        public bool IsObsolete { get { return false; } }
        public string CategoryName { get { return string.Empty; } }
        public short[] GetCategoryIds() { return new short[0]; }
        public string[] GetCategoryNames() { return new string[0]; }
        public string Description { get { return Mnemonic; } }
        public string ExtendedDescription { get { return Mnemonic; } }
        public IField[] GetOverrides() { return new IField[0]; }
        public string[] GetObsoleteMnemonics() { return new string[0]; }
        public bool IsHeader { get { return false; } }
        public bool IsHistorical { get { return true; } }
        public bool IsRealTime { get { return false; } }
        public bool IsStatic { get { return false; } }
        public bool IsIntraday { get { return false; } }
        public bool IsBulkData { get { return false; } }
        public bool IsMarketDepth { get { return false; } }
        public bool IsGreek { get { return false; } }
        public bool IsConditionCode { get { return false; } }
        public bool IsBidAskOnlyFiltered { get { return false; } }
        public bool IsCustomVWAP { get { return false; } }
        public bool IsTalrotroVWAP { get { return false; } }
        public bool IsMarketDefinedVWAP { get { return false; } }
        public bool IsMarketValid(FieldMarketApplicabilityMask market) { return true; }

        /// <summary>
        /// Lists and combo boxes show the mnemonic through this.
        /// </summary>
        public override string ToString() { return Mnemonic; }
    }
}

namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>The layout options of a fundamentals report: the direction the report grows in.</summary>
    public class FundamentalsLayoutOptionsModel
    {
        public enum ReportDir
        {
            Right,
            Down
        }
    }
}
