/*
 * Signature for handlers told of the newly selected FilterType preset.
 */
using Talrotro.OfficeTools.DataModel;


namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    public delegate void SelectedFilterTypeChangedDelegate(FilterType type);
}
