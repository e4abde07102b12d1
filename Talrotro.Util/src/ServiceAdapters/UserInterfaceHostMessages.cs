/*
 * Defines reserved string keys, plus two reserved values, grouped by the direction notes below,
 * and gathers them in the ReservedKeys array. Only the string values matter when the code runs,
 * and a field name can differ from its value, so code that compares them must use the exact value.
 * The fields are static readonly rather than const, so other assemblies read the values when they
 * run instead of copying them in at compile time.
 */
namespace Talrotro.Util.ServiceAdapters
{
    public static class UserInterfaceHostMessages
    {
        /// <summary>
        /// Every value here is distinct, so no two keys compare equal. A new entry needs a value
        /// that no other field uses, plus a place in ReservedKeys.
        /// </summary>
        public static readonly string ReservedKeyCorrelator = "__reservedCorrelator__";
        public static readonly string ReservedKeyCommandClose = "__reservedCommandClose__";
        public static readonly string ReservedKeyCommandActivate = "__reservedCommandActivate__";
        public static readonly string ReservedKeyCommandDeactivate = "__reservedCommandDeactivate__";
        public static readonly string ReservedKeyCommandDisplayHelp = "__reservedCommandDisplayHelp__";
        public static readonly string ReservedKeyCommandInitialize = "__reservedCommandInitialize__";
        public static readonly string ReservedKeyCommandFinalize = "__reservedCommandFinalize__";
        public static readonly string ReservedKeyOfficeApplicationROTMoniker = "__reservedOfficeApplicationROTMoniker__";
        public static readonly string ReservedKeyExcelAddress = "__reservedExcelAddress__";
        public static readonly string ReservedKeyOfficeApplicationName = "__reservedOfficeApplicationName__";
        public static readonly string ReservedKeyOfficeApplicationVersion = "__reservedOfficeApplicationVersion__";
        // requesters to client
        public static readonly string ReservedKeyCommandRequestClose = "__reservedCommandRequestClose__";
        public static readonly string ReservedKeyCommandRequestApplicationClose = "__reservedCommandRequestApplicationClose__";
        // proxy commands to component, such as show, hide, activate, resize, reposition ...etc
        public static readonly string ReservedKeyComponentToProxyShow = "__reservedKeyComponentToProxyShow__";
        /// <summary>
        /// The component-to-proxy commands and the two size keys keep Key in their values, as in
        /// __reservedKeyComponentToProxyResize__, while the keys above drop it. The naming pattern
        /// of one group therefore does not carry over to another.
        /// </summary>
        public static readonly string ReservedKeyComponentToProxyReposition = "__reservedKeyComponentToProxyReposition__";
        public static readonly string ReservedKeyComponentToProxyResize = "__reservedKeyComponentToProxyResize__";
        public static readonly string ReservedKeyResizeWidth = "__reservedKeyResizeWidth__";
        public static readonly string ReservedKeyResizeHeight = "__reservedKeyResizeHeight__";
        public static readonly string ReservedKeyComponentToProxyDeactivate = "__reservedKeyComponentToProxyDeactivate__";
        public static readonly string ReservedKeyComponentToProxySetWindowCaption = "__reservedKeyComponentToProxySetWindowCaption__";
        // component -> proxy
        public static readonly string ReservedKeyCommandSubscribeOfficeEvent = "__reservedCommandSubscribeOfficeEvent__";
        public static readonly string ReservedKeyCommandDesubscribeOfficeEvent = "__reservedCommandDesubscribeOfficeEvent__";
        // proxy -> component
        public static readonly string ReservedKeyEventSheetSelectionChange = "__reservedEventSheetSelectionChange__";
        public static readonly string ReservedKeyEventPresentationClosed = "__reservedEventPresentationClosed__";
        public static readonly string ReservedKeyOfficeBitness = "__reservedOfficeBitness__";
        // bidirection, used by both proxy and component
        public static readonly string ReservedKeyOfficeLocale = "__reservedOfficeLocale__";
        public static readonly string ReservedKeyComponentName = "__reservedComponentName__";
        public static readonly string ReservedKeyFocusOfficeApplication = "__reservedFocusOfficeApplication__";
        /// <summary>
        /// This value spells __reserve without the d, and so does
        /// ReservedKeyOfficeDocumentFullName. A match on the usual __reserved prefix would miss
        /// both.
        /// </summary>
        public static readonly string ReservedKeyOfficeDocumentName = "__reserveOfficeDocumentName__";
        public static readonly string ReservedKeyEntityInstanceId = "__reservedEntityInstanceId__";
        public static readonly string ReservedKeyEntityName = "__reservedEntityName__";
        public static readonly string ReservedKeyEntityGroupId = "__reservedEntityGroupId__";
        /// <summary>
        /// HWND stays in capitals in both the field name and the value.
        /// </summary>
        public static readonly string ReservedKeyActiveDocumentHWND = "__reservedActiveDocumentHWND__";
        public static readonly string ReservedKeyEventExcelWorksheetActivated = "__reservedEventExcelWorksheetActivated__";
        public static readonly string ReservedKeyEventExcelWorksheetDeactivated = "__reservedEventExcelWorksheetDeactivated__";
        public static readonly string ReservedKeyEventExcelWorkbookBeforeClose = "__reservedEventExcelWorkbookBeforeClose__";
        /// <summary>
        /// The value says OfficeDocumentOpened and carries Event, while the field name says Excel;
        /// the value is what gets compared.
        /// </summary>
        public static readonly string ReservedKeyEventExcelDocumentOpened = "__reservedEventOfficeDocumentOpened__";
        /// <summary>
        /// This field name has no Key, and its value adds Event and Active, which the name does not
        /// contain.
        /// </summary>
        public static readonly string ReservedOfficeDocumentUniqueId = "__reservedEventActiveOfficeDocumentUniqueId__";
        public static readonly string ReservedKeyOfficeDocumentFullName = "__reserveOfficeDocumentFullName__";
        public static readonly string ReservedKeyServiceRequest = "__reservedServiceRequest__";
        public static readonly string ReservedKeyServiceMessage = "__reservedServiceMessage__";
        public static readonly string ReservedKeySuccess = "__reservedSuccess__";
        /// <summary>
        /// ReservedValueTrue and ReservedValueFalse are values rather than keys, yet they are
        /// listed in ReservedKeys, so a membership test on that array also accepts them.
        /// </summary>
        public static readonly string ReservedValueTrue = "__reservedTrue__";
        public static readonly string ReservedValueFalse = "__reservedFalse__";
        public static readonly string ReservedKeyServiceResponse = "__reservedServiceResponse__";
        public static readonly string ReservedKeyComponentURI = "__reservedComponentURI__";
        /// <summary>
        /// This value, and the five from ReservedKeyUserActivityTracking on, start with an
        /// upper-case __Reserved. Default string equality is ordinal and case-sensitive, so the
        /// case must match exactly.
        /// </summary>
        public static readonly string ReservedKeyPublishToSCRequests = "__ReservedKeyPublishToSCRequests__";
        public static readonly string ReservedKeyOfficeProcessIsolationLevelRange = "__reservedKeyOfficeProcessIsolationLevelRange__";
        public static readonly string ReservedKeyURLPath = "__reservedKeyURLPath__";
        public static readonly string ReservedKeyUserActivityTracking = "__ReservedKeyUserActivityTracking__";
        public static readonly string ReservedKeyUserActivityTrackingAction = "__ReservedKeyUserActivityTrackingAction__";
        public static readonly string ReservedKeyUserActivityTrackingValue = "__ReservedKeyUserActivityTrackingValue__";
        public static readonly string ReservedKeySmartTagWriteJson = "__ReservedKeySmartTagWriteJson__";
        public static readonly string ReservedKeySmartTagReadJson = "__ReservedKeySmartTagReadJson__";

        /// <summary>
        /// Static fields are initialised in textual order, so this array must stay below every
        /// field it lists; placed above them, it would hold nulls. readonly fixes only the array
        /// reference, so any caller can still overwrite an element. The entries follow declaration
        /// order.
        /// </summary>
        public static readonly string[] ReservedKeys = new string[]{
            ReservedKeyCorrelator,
            ReservedKeyCommandClose,
            ReservedKeyCommandActivate,
            ReservedKeyCommandDeactivate,
            ReservedKeyCommandDisplayHelp,
            ReservedKeyCommandInitialize,
            ReservedKeyCommandFinalize,
            ReservedKeyOfficeApplicationROTMoniker,
            ReservedKeyExcelAddress,
            ReservedKeyOfficeApplicationName,
            ReservedKeyOfficeApplicationVersion,
            ReservedKeyCommandRequestClose,
            ReservedKeyCommandRequestApplicationClose,
            ReservedKeyComponentToProxyShow,
            ReservedKeyComponentToProxyReposition,
            ReservedKeyComponentToProxyResize,
            ReservedKeyResizeWidth,
            ReservedKeyResizeHeight,
            ReservedKeyComponentToProxyDeactivate,
            ReservedKeyComponentToProxySetWindowCaption,
            ReservedKeyCommandSubscribeOfficeEvent,
            ReservedKeyCommandDesubscribeOfficeEvent,
            ReservedKeyEventSheetSelectionChange,
            ReservedKeyEventPresentationClosed,
            ReservedKeyOfficeBitness,
            ReservedKeyComponentName,
            ReservedKeyFocusOfficeApplication,
            ReservedKeyOfficeDocumentName,
            ReservedKeyEntityInstanceId,
            ReservedKeyEntityName,
            ReservedKeyEntityGroupId,
            ReservedKeyActiveDocumentHWND,
            ReservedKeyEventExcelWorksheetActivated,
            ReservedKeyEventExcelWorksheetDeactivated,
            ReservedKeyEventExcelWorkbookBeforeClose,
            ReservedKeyEventExcelDocumentOpened,
            ReservedOfficeDocumentUniqueId,
            ReservedKeyOfficeDocumentFullName,
            ReservedKeyServiceRequest,
            ReservedKeyServiceMessage,
            ReservedKeySuccess,
            ReservedValueTrue,
            ReservedValueFalse,
            ReservedKeyServiceResponse,
            ReservedKeyComponentURI,
            ReservedKeyPublishToSCRequests,
            ReservedKeyOfficeProcessIsolationLevelRange,
            ReservedKeyURLPath,
            ReservedKeyUserActivityTracking,
            ReservedKeyUserActivityTrackingAction,
            ReservedKeyUserActivityTrackingValue,
            ReservedKeySmartTagWriteJson,
            ReservedKeySmartTagReadJson
        };
    }
}
