namespace Talrotro.Util.Api.DataTypes
{
    /// <summary>
    /// A field of the terminal's field catalogue: its mnemonic, identity, applicability and kind.
    /// </summary>
    public interface IField
    {
        string Mnemonic { get; }
        int ApiReferenceId { get; }
        FieldMarketApplicabilityMask MarketApplicability { get; }
        FieldFunctionalApplicablilityMask FunctionalApplicability { get; }
        int DataType { get; }
        bool IsObsolete { get; }
        string CategoryName { get; }
        short[] GetCategoryIds();
        string[] GetCategoryNames();
        string Description { get; }
        string ExtendedDescription { get; }
        IField[] GetOverrides();
        string[] GetObsoleteMnemonics();
        bool IsHeader { get; }
        bool IsHistorical { get; }
        bool IsRealTime { get; }
        bool IsStatic { get; }
        bool IsIntraday { get; }
        bool IsBulkData { get; }
        bool IsMarketDepth { get; }
        bool IsGreek { get; }
        bool IsConditionCode { get; }
        bool IsBidAskOnlyFiltered { get; }
        bool IsCustomVWAP { get; }
        bool IsTalrotroVWAP { get; }
        bool IsMarketDefinedVWAP { get; }
        bool IsMarketValid(FieldMarketApplicabilityMask market);
    }

    /// <summary>
    /// Looks fields up by mnemonic or by API reference id.
    /// </summary>
    public interface IFieldFactory
    {
        IField this[string mnemonic] { get; }
        IField this[int apiReferenceId] { get; }
        IField GetField(string inputMnemonic);
        IField GetActiveField(int apiReferenceId);
        void PreloadFields(string[] mnemonics);
        void PreloadActiveFields(int[] apiReferenceIds);
        string Version { get; }
        System.Text.Encoding TextEncoding { get; }
        int ActiveFieldCount { get; }
        int TotalFieldCount { get; }
    }

    /// <summary>
    /// Hands out the field factory of one metadata source.
    /// </summary>
    public interface IMetadataService
    {
        MetadataStatus MetadataStatus { get; }
        MetadataServiceType MetadataServiceType { get; }
        IFieldFactory GetFieldFactory(int timeoutInMilliseconds);
        void UnloadFieldFactory();
    }

    public enum MetadataStatus
    {
        Unavailable,
        Available
    }

    public enum MetadataServiceType
    {
        LocalApiDatabase
    }

    /// <summary>
    /// The markets a field applies to; the bits are those of <see cref="Field.Market"/>.
    /// </summary>
    [System.Flags]
    public enum FieldMarketApplicabilityMask : short
    {
        None = 0,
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

    [System.Flags]
    public enum FieldFunctionalApplicablilityMask : short
    {
        None = 0
    }
}
