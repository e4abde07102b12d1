/*
 * Selects which cell template a renderer uses for a kind of value. None is the first member and so
 * is the default value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Talrotro.OfficeTools.WPF.Controls.Renderer
{
    public enum CellTemplateType
    {
        None,
        HistoryValueType,
        SubscriptionValueType,
        HistoryValueWithSegmentsType,
        ReferenceValueType,
        FundamentalValueType,
        SpecialReferenceValueType,
        OverrideReferenceValueType
    }
}
