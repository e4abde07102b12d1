// Stand-in for the request and response types of the terminal's fields service (FLDS) proxy, in the
// shapes its generated web-service classes have (lower-case fields, *Specified flags).
namespace Talrotro.Api.FieldsProxy
{
    public enum ContentFilter { RealTime, Quote, HistoricalEOD, Intraday, HasRealtime, NoRealtime }
    public enum LogicalOperator { And, Or }
    public enum ItemChoiceType { Id, Mnemonic }
    public enum ErrorSeverity { Information, Warning, Fatal }

    public class Window { public int Count; public int Offset; }
    public class PropertyValue { public string id; public string value; }
    public class PropertyFilter { public bool hasValue; public PropertyValue propertyValue; }

    public class FilterGroup
    {
        public LogicalOperator logicalOperator;
        public bool logicalOperatorSpecified;
        public FilterGroup[] filterGroups;
        public PropertyFilter[] filters;
    }

    public class BaseSearchSpecification
    {
        public int Language;
        public int Depth;
        public string FilterString;
        public string RootCategory;
        public ContentFilter[] ContentFilter;
        public FilterGroup PropertyFilter;
        public bool returnProperties;
        public bool returnPropertiesSpecified;
        public Window Window;
    }

    public class CategorySearchSpecification { public BaseSearchSpecification BaseSearchSpec; }
    public class FieldsSearchSpecification { public BaseSearchSpecification BaseSearchSpec; }

    public class FieldLookupIdentifier { public object Item; public ItemChoiceType ItemElementName; }

    public class FieldLookupSpecification
    {
        public int Language;
        public bool LanguageSpecified;
        public FieldLookupIdentifier[] LookupIds;
    }

    public class ResponseStatus { public bool IsError; public ErrorSeverity Severity; public string Description; }
    public class FieldsServiceDesktopResponse { public ResponseStatus Status; public ResponseItem[] ResponseItems; }
    public class ResponseItem { public object Item; }

    public class CategoryResponseInfo { public string Id; public string Definition; }

    public class FieldIdentity
    {
        public string Id;
        public string Mnemonic;
        public string Definition;
        public PropertyValue[] properties;
    }

    public class FieldInfo { public FieldIdentity Identity; public string ExtendedDescription; }
    /// <summary>Item is a CategoryResponseInfo or a FieldIdentity.</summary>
    public class CategoryValue { public object Item; }
    public class CategorySearchResponse { public CategoryValue categoryValue; }
    public class FieldsSearchResponse { public FieldInfo FieldInfo; public CategoryResponseInfo[] CategoryInfo; }
    public class FieldLookupResponse { public FieldInfo FieldInfo; }
}

namespace Talrotro.Services.Api.Datamodel
{
    /// <summary>
    /// The service's data model namespace; the fields search types the tool uses live in
    /// Talrotro.Api.FieldsProxy.
    /// </summary>
    public static class DatamodelNamespace
    {
    }
}
