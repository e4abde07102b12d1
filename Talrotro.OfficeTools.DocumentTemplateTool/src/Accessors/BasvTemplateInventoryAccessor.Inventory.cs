using System.Globalization;
using Talrotro.OfficeTools.DataModel.DbgService;
using Xltsv = Talrotro.OfficeTools.DataModel.Xltsvsvc;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public partial class BasvTemplateInventoryAccessor
    {
        /// <summary>The service's templates of this accessor's kind, as a template library.</summary>
        public TemplateLibrary GetTemplateInventory(CultureInfo culture)
        {
            return Xltsv.localizedTemplateMetadata_t.ToTemplateLibrary(GetTemplateMetadata(culture), _isDerivTemplates);
        }
    }
}
