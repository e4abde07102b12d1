using Talrotro.OfficeTools.DocumentTemplateTool.Accessors;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util;
using System.Globalization;
using System.Windows;
using Talrotro.OfficeTools.DocumentTemplateTool.Model;

namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Derivative-specific Model.
    /// </summary>
    internal class DerivativeTemplateModel : DocTemplateModel
    {
        /// <summary>
        /// Key under which derivative favourites persist, separate from other template favourites.
        /// </summary>
        private const string PERSISTENT_DATA_KEY = "DerivativeTemplateFavorites";
        private const string LABEL_NAME_PREFIX = "Drv";

        /// <summary>
        /// Empty ctor.
        /// </summary>
        public DerivativeTemplateModel()
            : this(null, null)
        {
        }

        /// <summary>
        /// Main ctor used by the Template Library initialization process.
        /// </summary>
        /// <param name="recentTemplate">Setting for recent template.</param>
        /// <param name="recentTab">Setting that identifies the active tab of the left navigation pane.</param>
        public DerivativeTemplateModel(ISetting<string> recentTemplate, ISetting<int> recentTab)
            : base(recentTemplate, recentTab)
        {
            // Hard-coded specific settings for Deriviatives
            _favorites = new FavoritesModel(PERSISTENT_DATA_KEY);

            // Prefix for label names, kept apart from other template libraries.
            _labelNamePrefix = LABEL_NAME_PREFIX;

            // Model types are cleared so the derivative library starts with no type list, no
            // checked types and no type filter; checked and filtered lists are cleared only when
            // present, since either may be null here.
            ModelTypes.Clear();
            if (_checkedModelTypes != null)
            {
                _checkedModelTypes.Clear();
            }
            if (this.FilteredModelTypes != null)
            {
                this.FilteredModelTypes.Clear();
            }
        }

        /// <summary>
        /// Loads the derivative hierarchy for the given UI culture instead of the base library's
        /// hierarchy.
        /// </summary>
        public override DbgTemplateHeirarchy ImportTemplateHierarchy(System.Globalization.CultureInfo uiCulture)
        {
            return TemplateLibraryAccessorFacade.GetDerivativeTemplateHierarchy(uiCulture);
        }
    }

}
