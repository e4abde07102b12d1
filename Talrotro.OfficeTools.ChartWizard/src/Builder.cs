/*
 * Prepares what chart formula placement uses: securities, fields and the report layout. When the
 * preview flag is set, each one goes through a truncating helper or wrapper that takes a filler
 * marker. Otherwise securities become a mnemonic list, and fields and layout are passed back
 * unchanged. The controller and formula string builder are stored for the placement methods, and
 * the constructor calls ResetOrigin after the fields are set.
 */
using System.Windows.Forms;
using Talrotro.Excel.FormulaRendering;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util;
using Talrotro.Util.Api.DataTypes;
using Talrotro.Util.Report;

namespace Talrotro.OfficeTools.ChartWizard
{
    public class Builder
    {
        /// <summary>
        /// Marker text for the places a preview list is cut; FILLER_FIELD wraps it so a field list
        /// can hold it.
        /// </summary>
        private const string FILLER = "...";
        private static readonly IField FILLER_FIELD = new FakeField(FILLER);
        private readonly ChartWizardController controller;
        private readonly IFormulaStringBuilder formulaStringBuilder;
        /// <summary>
        /// Chooses, for the lifetime of this instance, between shortened preview output and the
        /// full lists.
        /// </summary>
        private readonly bool preview;

        public Builder(ChartWizardController controller, IFormulaStringBuilder formulaStringBuilder, bool preview)
        {
            this.controller = controller;
            this.formulaStringBuilder = formulaStringBuilder;
            this.preview = preview;
            ResetOrigin();
        }

        public void ResetOrigin()
        {
        }

        public void PlaceSingleSecurityChartFormulas(IReportRenderer reportRenderer)
        {
        }

        private void PlaceFormulas(string[] securities, IField[] fieldList, IFormulaLayout formulaRenderer, IReportRenderer reportRenderer)
        {
            if (fieldList.Length > 0)
            {
              
            }
        }

        /// <summary>
        /// In preview the security list is shortened around the filler text; otherwise every
        /// security is turned into its mnemonic.
        /// </summary>
        private string[] Securities(Security[] list, string filler)
        {
            string[] retval;
            if (preview)
            {
                retval = SecurityList.Truncate(list, filler);
            }
            else
            {
                retval = SecurityList.BuildMnemonicList(list);
            }
            return retval;
        }

        /// <summary>
        /// Preview mode shortens the field list with a filler field; otherwise the same array is
        /// returned.
        /// </summary>
        private IField[] Fields(IField[] list, IField filler)
        {
            if (preview)
            {
                list = FieldList.Truncate(list, filler);
            }
            return list;
        }

        /// <summary>
        /// In preview the layout is wrapped in a formula truncater; otherwise the caller's layout
        /// is returned as it is.
        /// </summary>
        private IReportLayout Layout(IReportLayout layout)
        {
            if (preview)
            {
                layout = new ReportLayoutFormulaTruncater(layout);
            }
            return layout;
        }

        /// <summary>
        /// Builds a new adapter around an offset of 1, 1 on each call.
        /// </summary>
        private IDatasetFormulaSize FormulaSize()
        {
            return new DatasetFormulaSizeAdapter(new Offset(1, 1));
        }
    }
}
