/*
 * Defines the contract for loading the template hierarchy and the template library. Each has a
 * current-culture variant and an explicit-culture variant.
 */
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public interface ITemplateInventoryAccessor
    {
        DbgTemplateHeirarchy GetTemplateHierarchy();

        DbgTemplateHeirarchy GetTemplateHierarchy(System.Globalization.CultureInfo culture);

        DataModel.DbgService.TemplateLibrary GetTemplateInventory();

        DataModel.DbgService.TemplateLibrary GetTemplateInventory(System.Globalization.CultureInfo culture);
    }
}
