/*
 * Launches a chart wizard for Excel, PowerPoint or Word and turns the finished wizard state into a
 * chart in the host document. The constructor packs the host's activation values into a positional
 * string array. InitializeWizardModel reads that array back by index, picks the host, creates the
 * matching office component and starts the controller on a wizard path. FinishWizard then builds
 * an XML property string and hands it to the host: through rented Excel renderers for Excel, or
 * through the stored PowerPoint or Word component. For Excel it may also write a BChart worksheet
 * formula whose input cells hold the securities, fields, dates and periodicity. The component
 * field and the static theme-override flag are state set during initialization and read
 * afterwards.
 */
using Microsoft.ApplicationBlocks.UIProcess;
using NLog;
using System.Collections.Generic;
using System.Globalization;

namespace Talrotro.OfficeTools.ChartWizard
{
    using System;
    using Talrotro.OfficeTools.DataWizard;
    using Microsoft.Office.Interop.Excel;
    using Talrotro.OfficeTools.DataModel.Charts;
    using Talrotro.OfficeTools.DataModel;
    using Talrotro.Util;
    using Talrotro.Util.Excel;
    using Talrotro.Util.Report;
    using Talrotro.Util.Api.DataTypes;
    using System.Configuration;

    /// <summary>
    /// Chooses the host from the first activation parameter: "POWERPOINT", "WORD", or any other
    /// value, which is treated as an Excel cell address.
    /// </summary>
    public class ChartWizardLauncher : UipToolWizardLauncher
    {

        /// <summary>
        /// Created in InitializeWizardModel; its runtime type must match controller.AppType,
        /// because the PowerPoint and Word helpers below cast it without checking and the cast
        /// throws InvalidCastException on a mismatch.
        /// </summary>
        private IOfficeComponent _officeComponent;
        /// <summary>
        /// Bookmarks parsed from the open Word document; cleared and re-read on each Word
        /// initialization while the bookmark setting is on, and passed to the controller even when
        /// null.
        /// </summary>
        private List<TalrotroBookmark> _fentatraBookmarks;

        /// <summary>
        /// Shared by all instances; Word bookmark problems are logged here as warnings and failed
        /// formula renders at Trace level.
        /// </summary>
        public static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so every launcher shares it and the last InitializeWizardModel to run decides
        /// its value: true only for PowerPoint and Word while the registry setting is on.
        /// </summary>
        public static bool IsChartThemeOverrideEnabled = false;

        /// <summary>
        /// The base constructor runs before this body, so the RotCookie, OfficeAppVersion,
        /// OfficeType and ActivationParameters values that GetChartParameter reads come from
        /// base-class state.
        /// </summary>
        public ChartWizardLauncher(object smartClientCookie)
            : base(smartClientCookie)
        {
            //get all the chart parameters for create, edit and drag drop creation options
            var activationParameters = GetChartParameter();
            // The order of entries in this array is what InitializeWizardModel relies on when it
            // calls GetParameter with fixed indexes.
            this.ActivateAction(activationParameters);
        }

        protected override void InitializeWizardModel(ControllerBase controllerBase)
        {
            // The cast throws InvalidCastException if any other controller type is passed in.
            var controller = (ChartWizardController)controllerBase;
            // Indexes follow GetChartParameter: 0 Excel address or "POWERPOINT"/"WORD", 1 cookie,
            // 3 current region (Excel) or chart number (Word/PowerPoint edit), 4 the constant "3"
            // or the Excel drag-drop chart number, 5 Office version, 6 launch mode, 7 chart type,
            // 8 owner UUID, 9 to 14 edit-only override, footer and theme values.
            var chartOperationType = this.GetParameter(6);
            var originAddress = this.GetParameter(0);
            // Drag-drop keeps the chart number at index 4; every other mode reads index 3, which
            // holds the region text for Excel and "" for non-edit Word or PowerPoint launches, so
            // those normally end at -1 below.
            var chartNumber = (chartOperationType == "DragDropChart") ? this.GetParameter(4) : this.GetParameter(3);
            int intChartNumber = -1;
            string rotCookie = this.GetParameter(1);
            try
            {
                // Example: "1234" gives 1234; "" or a region such as "A1:C5" throws
                // FormatException and "99999999999" throws OverflowException, both leaving -1. A
                // null string gives 0, because Convert.ToInt32 returns 0 for null.
                intChartNumber = Convert.ToInt32(chartNumber);
            }
            catch (global::System.FormatException)
            {
                intChartNumber = -1;
            }
            catch (global::System.OverflowException)
            {
                intChartNumber = -1;                
            }
            catch (System.IndexOutOfRangeException)
            {
                intChartNumber = -1;
            }
            // Set on every path, including imports and creates, so the XML builders and
            // GetSelectedChartNumber always see either a parsed number or -1.
            controller.SavedChartsModel.SelectedSavedChart.ChartId = intChartNumber;

            // The comparison is exact and case-sensitive; any other value, including "" when the
            // host type was undefined, falls through to the Excel branch.
            if (originAddress == "POWERPOINT")
            {
                controller.AppType = ApplicationType.PowerPoint;

                // The cookie from index 1 is handed to the component; FinishWizard and the
                // PowerPoint helpers later cast this field back to PowerPointComponent.
                _officeComponent = new PowerPointComponent(rotCookie);
                // Only ImportChart, CreateChart and EditChart start a path here; any other mode,
                // such as DragDropChart, leaves the controller without a new path.
                if (chartOperationType == "ImportChart")
                {
                    controller.NavigateNextAlongNewPath(ChartWizardPath.TemplatesChartPath);
                }
                else if (chartOperationType == "CreateChart")
                {
                    controller.NavigateNextAlongNewPath(ChartWizardPath.MultipleSecurityChartPath);
                }
                else if (chartOperationType == "EditChart")
                {
                    // Indexes 7 to 14 exist only when GetChartParameter saw EditChart for a
                    // non-Excel host and built the 15-entry array.
                    controller.SavedChartsModel.SelectedSavedChart.ChartType = this.GetParameter(7);
                    // Only the empty string maps to owner 0; any other text goes straight through
                    // Convert.ToInt32, so non-numeric text throws here instead of being caught the
                    // way the chart number is.
                    if (this.GetParameter(8) != "")
                    {
                        controller.SavedChartsModel.SelectedSavedChart.OwnersUuid = Convert.ToInt32(this.GetParameter(8));
                    }
                    else
                    {
                        controller.SavedChartsModel.SelectedSavedChart.OwnersUuid = 0;
                    }
                    controller.SavedChartsModel.SelectedSavedChart.SecurityOverride = this.GetParameter(9);
                    controller.SavedChartsModel.SelectedSavedChart.HideFooterText = this.GetParameter(10);
                    controller.SavedChartsModel.SelectedSavedChart.HideFooterDate = this.GetParameter(11);
                    controller.SavedChartsModel.SelectedSavedChart.AutoLinkSecurity = this.GetParameter(12);
                    // The static flag is only recomputed at the end of this method; for PowerPoint
                    // and Word it becomes the registry setting read here.
                    if (ApiRegistrySettings.IsChartThemeOverrideEnabled)
                    {
                        // Theme override values are copied to both the selected saved chart and
                        // the controller; ProcessChartWizardForPPT reads the controller copies and
                        // turns null into "".
                        controller.SavedChartsModel.SelectedSavedChart.ThemeOverrideOwnersUUID = this.GetParameter(13);
                        controller.ThemeOverrideOwnersUUID = this.GetParameter(13);

                        controller.SavedChartsModel.SelectedSavedChart.ThemeOverrideThemeID = this.GetParameter(14);
                        controller.ThemeOverrideThemeID = this.GetParameter(14);
                    }
                    controller.NavigateNextAlongNewPath(ChartWizardPath.EditChartPath);
                }
            }
            else if (originAddress == "WORD")
            {
                controller.AppType = ApplicationType.Word;
                _officeComponent = new WordComponent(rotCookie);
                // Bookmarks are gathered only when this registry flag is on; otherwise the
                // controller's bookmark list is not touched.
                if (ApiRegistrySettings.IsChartBookmarksInWordEnabled)
                {
                    if (_fentatraBookmarks != null)
                    {
                        // Clearing first means a list left from an earlier run is passed on empty,
                        // not stale, when the new document yields no bookmarks and the field is
                        // left unchanged.
                        _fentatraBookmarks.Clear();
                    }
                    // GetTalrotroBookmarks casts _officeComponent to WordComponent, which is why
                    // this call has to follow the assignment above.
                    var bookmarks = GetTalrotroBookmarks();
                    if (bookmarks != null && bookmarks.Length > 0)
                    {
                        // The parser may return null; that case is logged and the null is still
                        // handed to the controller below.
                        _fentatraBookmarks = TalrotroBookmarksParser.ParseTalrotroBookmarks(bookmarks);
                        if (_fentatraBookmarks == null)
                        {
                            LOGGER.Log(LogLevel.Warn, "Talrotro bookmarks parsing generated an " +
                                "empty response.");
                        }
                    }
                    else
                    {
                        LOGGER.Log(LogLevel.Warn, "Empty Talrotro bookmarks were received " +
                            "for the document opened.");
                    }
                    // Reached in every case while the flag is on: with a newly parsed list, with
                    // the cleared earlier list, or with null if nothing was ever parsed.
                    controller.SetTalrotroBookmarks(_fentatraBookmarks);

                }
                // Word accepts the same three modes as PowerPoint and reads the edit values from
                // the same indexes.
                if (chartOperationType == "ImportChart")
                {
                    controller.NavigateNextAlongNewPath(ChartWizardPath.TemplatesChartPath);
                }
                else if (chartOperationType == "CreateChart")
                {
                    controller.NavigateNextAlongNewPath(ChartWizardPath.MultipleSecurityChartPath);
                }
                else if (chartOperationType == "EditChart")
                {
                    controller.SavedChartsModel.SelectedSavedChart.ChartType = this.GetParameter(7);
                    if (this.GetParameter(8) != "")
                    {
                        controller.SavedChartsModel.SelectedSavedChart.OwnersUuid = Convert.ToInt32(this.GetParameter(8));
                    }
                    else
                    {
                        controller.SavedChartsModel.SelectedSavedChart.OwnersUuid = 0;
                    }
                    controller.SavedChartsModel.SelectedSavedChart.SecurityOverride = this.GetParameter(9);
                    controller.SavedChartsModel.SelectedSavedChart.HideFooterText = this.GetParameter(10);
                    controller.SavedChartsModel.SelectedSavedChart.HideFooterDate = this.GetParameter(11);
                    controller.SavedChartsModel.SelectedSavedChart.AutoLinkSecurity = this.GetParameter(12);
                    if (ApiRegistrySettings.IsChartThemeOverrideEnabled)
                    {
                        controller.SavedChartsModel.SelectedSavedChart.ThemeOverrideOwnersUUID = this.GetParameter(13);
                        controller.ThemeOverrideOwnersUUID = this.GetParameter(13);

                        controller.SavedChartsModel.SelectedSavedChart.ThemeOverrideThemeID = this.GetParameter(14);
                        controller.ThemeOverrideThemeID = this.GetParameter(14);
                    }
                    controller.NavigateNextAlongNewPath(ChartWizardPath.EditChartPath);
                }
            }
            else
            {
                // Any origin that is neither POWERPOINT nor WORD is parsed as an Excel cell
                // address.
                controller.AppType = ApplicationType.Excel;

                this._officeComponent = new ExcelComponent(rotCookie);
                // The parsed address is what CreateXLChart places the chart at and what
                // CreateBChartEx writes into its GShape element; the raw string is kept alongside
                // it.
                controller.OriginAddress = new ExcelAddress(originAddress, false);
                controller.OriginalOriginAddress = originAddress;
                // Index 5 is the Office application version collected by GetChartParameter.
                controller.XLMaxRangeCalculator = new ExcelMaxRangeCalculator(this.GetParameter(5));

                // Excel has no EditChart path; it supports ImportChart, CreateChart and
                // DragDropChart.
                if (chartOperationType == "ImportChart")
                {
                    controller.NavigateNextAlongNewPath(ChartWizardPath.TemplatesChartPath);
                }
                else if (chartOperationType == "CreateChart")
                {
                    controller.NavigateNextAlongNewPath(ChartWizardPath.MultipleSecurityChartPath);
                }
                else if (chartOperationType == "DragDropChart")
                {
                    // For drag-drop, index 7 holds the chart type and index 8 the owner UUID,
                    // taken from the 9-entry Excel drag-drop array.
                    controller.SavedChartsModel.SelectedSavedChart.ChartType = this.GetParameter(7);
                    try
                    {
                        string strcontrollerOwnersUuid = this.GetParameter(8);
                        int intcontrollerOwnersUuid = 0;
                        // TryParse leaves OwnersUuid unchanged when index 8 is empty or not a
                        // number, whereas the Word and PowerPoint edit paths force 0 for empty
                        // text. Example: "" keeps the existing value; "42" sets 42.
                        if (Int32.TryParse(strcontrollerOwnersUuid, out intcontrollerOwnersUuid))
                        {
                            controller.SavedChartsModel.SelectedSavedChart.OwnersUuid = intcontrollerOwnersUuid;
                        }
                    }
                    catch
                    {
                    }
                    controller.NavigateNextAlongNewPath(ChartWizardPath.DragDropChartPath);
                }
            }
            // Recomputed on every initialization because the field is static and shared. Example:
            // registry on with AppType Word gives true, with Excel false; registry off gives false
            // for every host.
            if (ApiRegistrySettings.IsChartThemeOverrideEnabled)
            {
                if (controller.AppType == ApplicationType.PowerPoint)
                {
                    IsChartThemeOverrideEnabled = true;
                }
                else if (controller.AppType == ApplicationType.Excel)
                {
                    IsChartThemeOverrideEnabled = false;
                }
                else if (controller.AppType == ApplicationType.Word)
                {
                    IsChartThemeOverrideEnabled = true;
                }
                else
                {
                    IsChartThemeOverrideEnabled = false;
                }

            }
            else
            {
                IsChartThemeOverrideEnabled = false;
            }
        }

        protected override bool IsRunning(ControllerBase controllerBase)
        {
            // Only the Running state counts; any other WizardState value reads as not running.
            return ((ChartWizardController)controllerBase).WizardState
                == ChartWizardController.WizardStates.Running;
        }

        protected override bool IsFinished(ControllerBase controllerBase)
        {
            // Only the Finished state counts; every other WizardState value returns false.
            return ((ChartWizardController)controllerBase).WizardState
                == ChartWizardController.WizardStates.Finished;
        }

        protected override string GetWizardPath(ControllerBase controllerBase)
        {
            // Returns the path's string Value, which CreateBChartEx and CreateChartXMLLoad compare
            // with the Value of the known ChartWizardPath entries.
            return ((ChartWizardController)controllerBase).ChartWizardPath.Value;
        }

        protected override void FinishWizard(ControllerBase controllerBase)
        {
            // Stays "" if the rented renderer never runs the delegate, and is then used as it is
            // in the chart and formula tags.
            string guidId = "";
            var controller = (ChartWizardController)controllerBase;
            if (controller.AppType == ApplicationType.Excel)
            {
                // get UUID from ReportRender for unique chart guid Id
                this.RentExcelRenderer(delegate (ReportRendererExcelRot reportRenderer)
                {
                    // The id comes from the workbook through ExcelUtilVba.GetUniqueId and becomes
                    // the suffix of the chart's bbct_ or bbctEx_ tag.
                    guidId = GetUniqueId(reportRenderer);   // Get unique Id for better chart guid uniqueness
                });
                // With this setting on, the chart is built from the BChartEx XML through
                // CreateExcelChartV4 and the early return skips the separate formula step; with it
                // off, the older XML is used and the BChart formula may be written afterwards.
                if (ApiRegistrySettings.IsEnabledTcSp)
                {
                    ProcessChartWizardForExcel(controller, guidId);
                    return; //Everything else is processed in the old method
                }
                else
                {
                    ProcessChartWizardForXL(controller, guidId);
                }

                // The formula reuses guidId: RenderXLFormula passes "bbct_" plus guidId as its
                // last argument, the same tag CreateChartXMLLoad put in the chart's userData.
                if (controller.RenderFormula)
                {
                    RenderChartFormula(controller, guidId);
                }
            }
            else if (controller.AppType == ApplicationType.PowerPoint)
            {
                // PowerPoint and Word take their unique id from the stored component, with no
                // Excel renderer involved; any other AppType finishes without creating a chart.
                guidId = ((PowerPointComponent)this._officeComponent).GetUniqueId();
                this.ProcessChartWizardForPPT(controller, guidId);
            }else if (controller.AppType == ApplicationType.Word)
            {
                guidId = ((WordComponent)this._officeComponent).GetUniqueId();
                this.ProcessChartWizardForWord(controller, guidId);
            }
        }

        /// <summary>
        /// Creates a chart in PPT.
        /// </summary>
        /// <param name="chartName">Name of the Chart</param>
        /// <param name="xmlProperties">XML property of the Chart</param>
        /// <param name="securityOverride">security override is used for the chart data</param>
        /// <param name="themeOverrideOwnersUUID">override style for the chart</param>
        /// <param name="themeOverrideThemeID">override style id for the chart</param>
        /// <param name="hideFooterText">Option to show or hide footer text</param>
        /// <param name="hideFooterDate">Option to show or hide footer date</param>
        /// <param name="autoLinkSecurity">Option to enable auto-linking for security</param>
        private void CreatePPTChart(string chartName, string xmlProperties, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "",
            string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            ((PowerPointComponent)this._officeComponent).CreatePPTChart(chartName, xmlProperties, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID,
                hideFooterText, hideFooterDate, autoLinkSecurity);
        }

        /// <summary>
        /// Creates a chart in Word document.
        /// </summary>
        /// <param name="chartName">Name of the Chart</param>
        /// <param name="xmlProperties">XML property of the Chart</param>
        /// <param name="SecurityOverride">security override is used for the chart data</param>
        /// <param name="themeOverrideOwnersUUID">override style for the chart</param>
        /// <param name="themeOverrideThemeID">override style id for the chart</param>
        /// <param name="hideFooterText">Option to show or hide footer text</param>
        /// <param name="hideFooterDate">Option to show or hide footer date</param>
        /// <param name="autoLinkSecurity">Option to enable auto-linking for security</param>
        private void CreateWordChart(string chartName, string xmlProperties, string SecurityOverride, string themeOverrideOwnersUUID = "",
            string themeOverrideThemeID = "", string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            ((WordComponent)this._officeComponent).CreateWordChart(chartName, xmlProperties, SecurityOverride, themeOverrideOwnersUUID, themeOverrideThemeID,
                hideFooterText, hideFooterDate, autoLinkSecurity);
        }

        /// <summary>
        /// This will get the Talrotro bookmarks from WordDoc.
        /// Talrotro bookmarks may or may not be present in a doc.
        /// </summary>
        /// <returns>Returns all the Talrotro bookmarks in a document.</returns>
        public string GetTalrotroBookmarks()
        {
            // Returns null before a component is set; with a PowerPoint or Excel component the
            // cast throws InvalidCastException, so it is only called for Word.
            return _officeComponent != null ?
                ((WordComponent)this._officeComponent).GetTalrotroBookmarks() : null;
        }

        /// <summary>
        /// To update the selected Chart
        /// </summary>
        /// <param name="chartNum">Unique ID of the chart</param>
        /// <param name="securityOverride">security override is used for the chart data</param>
        /// <param name="themeOverrideOwnersUUID">override style for the chart</param>
        /// <param name="themeOverrideThemeID">override style id for the chart</param>
        /// <param name="hideFooterText">Option to show or hide footer text</param>
        /// <param name="hideFooterDate">Option to show or hide footer date</param>
        /// <param name="autoLinkSecurity">Option to enable auto-linking for security</param>
        private void UpdateSelectedPPTChart(string chartNum, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "",
            string hideFooterText="", string hideFooterDate="", string autoLinkSecurity="")
        {
            ((PowerPointComponent)this._officeComponent).UpdateSelectedPPTChart(chartNum, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID,
                hideFooterText, hideFooterDate, autoLinkSecurity);
        }

        /// <summary>
        /// To update the selected Chart
        /// </summary>
        /// <param name="chartNum">Unique ID of the chart</param>
        /// <param name="securityOverride">security override is used for the chart data</param>
        /// <param name="themeOverrideOwnersUUID">override style for the chart</param>
        /// <param name="themeOverrideThemeID">override style id for the chart</param>
        /// <param name="hideFooterText">Option to show or hide footer text</param>
        /// <param name="hideFooterDate">Option to show or hide footer date</param>
        /// <param name="autoLinkSecurity">Option to enable auto-linking for security</param>
        protected void UpdateSelectedWordChart(string chartNum, string securityOverride, string themeOverrideOwnersUUID = null, string themeOverrideThemeID = null,
            string hideFooterText="", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            ((WordComponent)this._officeComponent).UpdateSelectedWordChart(chartNum, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID,
                hideFooterText, hideFooterDate, autoLinkSecurity);
        }

        /// <summary>
        /// Creates the XML property of chart
        /// </summary>
        private string CreateBChartEx(ChartWizardController controller, string guidId)
        {
            //If we are rendering a formula that failed return null indicating failure.
            if (controller.RenderFormula && controller.RenderedFormulaAddress == null)
            {
                // A null result tells ProcessChartWizardForExcel to skip chart creation when a
                // formula was requested but no rendered address exists.
                return null;
            }
            // Null addresses become "", so the BchartExcelAddress and BlpCompxExcelAddress
            // elements are written empty rather than left out.
            string renderedFormulaAddressStr = controller.RenderedFormulaAddress == null ? "" : controller.RenderedFormulaAddress.ToString();
            string originAddress = controller.OriginAddress == null ? "" : controller.OriginAddress.ToString();

            // Security names and the chart name pass through FixIllegalCharacters before being
            // placed between tags.
            XmlUtility XmlUtility = new XmlUtility();
            int securityCounter = 0;
            // The XML is built by string concatenation in a fixed element order; the utf-16
            // declaration matches the .NET string it is returned in.
            string xmlProperties = "<?xml version=\"1.0\" encoding=\"utf-16\"?>";
            xmlProperties = xmlProperties + "<BChartProperties xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">";
            xmlProperties = xmlProperties + "<IsBchartLink>" + (controller.RenderFormula ? "true" : "false") + "</IsBchartLink>";
            xmlProperties = xmlProperties + "<BchartExcelAddress>" + renderedFormulaAddressStr + "</BchartExcelAddress>";

            // The multi-security block needs both this path and at least one definition item; with
            // zero items the saved-chart branch below runs instead, writing Daily periodicity and
            // the selected saved chart.
            if (GetWizardPath(controller) == ChartWizardPath.MultipleSecurityChartPath.Value && controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems.Count >= 1)
            {
                xmlProperties = xmlProperties + "<SecurityData>";
                foreach (MultiSecurityDefinitionItem definition in controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems)
                {
                    string securityName = definition.Security1.DisplayName;
                    // One ChartLineData is written per security and field pair. Example: two
                    // securities with three fields each give six ChartLineData elements, all with
                    // LineType 0 on panel 0.
                    foreach (IField field in definition.Fields)
                    {
                        xmlProperties = xmlProperties + "<ChartLineData>";
                        xmlProperties = xmlProperties + "<GrpLineId>" + securityCounter.ToString() + "</GrpLineId>";
                        xmlProperties = xmlProperties + "<Lineids1>";
                        xmlProperties = xmlProperties + "<LineType>0</LineType>";
                        xmlProperties = xmlProperties + "<security>" + XmlUtility.FixIllegalCharacters(securityName) + "</security>";
                        xmlProperties = xmlProperties + "<datafield>" + field.Mnemonic + "</datafield>";
                        xmlProperties = xmlProperties + "<PanelId>0</PanelId>";
                        xmlProperties = xmlProperties + "<IsModified>false</IsModified>";
                        xmlProperties = xmlProperties + "</Lineids1>";
                        xmlProperties = xmlProperties + "<SpreadRatioType>None</SpreadRatioType>";
                        xmlProperties = xmlProperties + "<PanelId>0</PanelId>";
                        xmlProperties = xmlProperties + "</ChartLineData>";
                    }
                }

                xmlProperties = xmlProperties + "</SecurityData>";

                // Without time the dates use the current culture's "d" short-date pattern; with
                // time they use DateTime.ToString's default, which appends the time of day to the
                // same date.
                if (!controller.ShowTime)
                {
                    xmlProperties = xmlProperties + "<ShowTime>false</ShowTime>";
                    xmlProperties = xmlProperties + "<StartDateTime>" + ((DateTime)controller.StartDateTime).ToString("d") + "</StartDateTime>";
                    xmlProperties = xmlProperties + "<EndDateTime>" + ((DateTime)controller.EndDateTime).ToString("d") + "</EndDateTime>";
                }
                else
                {
                    xmlProperties = xmlProperties + "<ShowTime>true</ShowTime>";
                    xmlProperties = xmlProperties + "<StartDateTime>" + ((DateTime)controller.StartDateTime).ToString() + "</StartDateTime>";
                    xmlProperties = xmlProperties + "<EndDateTime>" + ((DateTime)controller.EndDateTime).ToString() + "</EndDateTime>";
                }
                // Periodicity is written as the enum member's name here, whereas
                // CreateChartXMLLoad writes its integer value.
                xmlProperties = xmlProperties + "<Periodicity>" + controller.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod.ToString() + "</Periodicity>";

                // A new multi-security chart has no saved number, so both the chartNumber and
                // ChartNumber elements are written as -1.
                xmlProperties = xmlProperties + "<chartNumber>-1</chartNumber>";

                var fixedTitle = XmlUtility.FixIllegalCharacters(controller.MultiSecurityNoSpreadRatioChartsModel.ChartName);
                xmlProperties = xmlProperties + "<ChartName>" + fixedTitle + "</ChartName>";
                xmlProperties = xmlProperties + "<ChartType>TalrotroGChart</ChartType>";
                xmlProperties = xmlProperties + "<ChartNumber>-1</ChartNumber>";
            }
            else
            {
                // The saved-chart branch always writes Daily periodicity and takes number, type
                // and owner from the selected saved chart.
                xmlProperties = xmlProperties + "<Periodicity>Daily</Periodicity>";
                xmlProperties = xmlProperties + "<ShowTime>" + (controller.ShowTime ? "true" : "false") + "</ShowTime>";
                xmlProperties = xmlProperties + "<ChartNumber>" + controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString() + "</ChartNumber>";
                // GetBChatType converts the short saved type code into the chart type name this
                // XML uses.
                xmlProperties = xmlProperties + "<ChartType>" + GetBChatType(controller.SavedChartsModel.SelectedSavedChart.ChartType) + "</ChartType>";
                xmlProperties = xmlProperties + "<ChartOwnerUUID>" + controller.SavedChartsModel.SelectedSavedChart.OwnersUuid.ToString() + "</ChartOwnerUUID>";
            }

            // A missing theme is written as -1 for both the UUID and the id.
            if (controller.ChartTheme != null)
            {
                xmlProperties = xmlProperties + "<ThemeUuid>" + controller.ChartTheme.UUID.ToString() + "</ThemeUuid>";
                xmlProperties = xmlProperties + "<ThemeId>" + controller.ChartTheme.ThemeId.ToString() + "</ThemeId>";
            }
            else
            {
                xmlProperties = xmlProperties + "<ThemeUuid>-1</ThemeUuid>";
                xmlProperties = xmlProperties + "<ThemeId>-1</ThemeId>";
            }

            // GShape carries placement and size: the origin address, control height and width, and
            // whether the chart moves and sizes with cells.
            xmlProperties = xmlProperties + "<GShape>";
            xmlProperties = xmlProperties + "<BlpCompxExcelAddress>" + originAddress + "</BlpCompxExcelAddress>";
            xmlProperties = xmlProperties + "<Height>" + controller.ChartControlHeight.ToString() + "</Height>";
            xmlProperties = xmlProperties + "<Width>" + controller.ChartControlWidth.ToString() + "</Width>";
            xmlProperties = xmlProperties + "<MoveWithSize>" + (controller.SizeAndMoveWithCell ? "true" : "false") + "</MoveWithSize>";
            xmlProperties = xmlProperties + "</GShape>";
            // Example: guidId "A1B2" gives ChartGuid "bbctEx_A1B2"; an empty guidId gives just
            // "bbctEx_".
            xmlProperties = xmlProperties + "<ChartGuid>" + "bbctEx_" + guidId + "</ChartGuid>";
            xmlProperties = xmlProperties + "</BChartProperties>";

            return xmlProperties;
        }

        /// <summary>
        /// This method maps the old chart types to the new text format.
        /// </summary>
        /// <param name="p">Chart Type</param>
        /// <returns>Returns the correct Chart type</returns>
        private string GetBChatType(string p)
        {
            // Unknown or null types fall back to the same value as "G". For example, "SG" maps to
            // TalrotroSEAGChart, and "X" maps to TalrotroGChart.
            string chartType = "TalrotroGChart";
            switch (p)
            {
                case "G": chartType = "TalrotroGChart"; break;
                case "GC": chartType = "TalrotroGCChart"; break;
                case "SG": chartType = "TalrotroSEAGChart"; break;
                case "ECWB": chartType = "TalrotroECWBChart"; break;
                default: chartType = "TalrotroGChart"; break;
            }
            return chartType;
        }

        /// <summary>
        /// XML property for XL Chart
        /// </summary>
        private string CreateChartXMLLoad(ChartWizardController controller, string guidId)
        {
            XmlUtility XmlUtility = new XmlUtility();
            // The root is a bare properties element with no XML declaration; element names differ
            // in case and spelling from those in CreateBChartEx.
            string xmlProperties = "<properties>";

            // Templates and drag-drop charts are described by the saved chart's number, raw type
            // code and owner; unlike CreateBChartEx, the type is not passed through GetBChatType.
            if (GetWizardPath(controller) == ChartWizardPath.TemplatesChartPath.Value
                || GetWizardPath(controller) == ChartWizardPath.DragDropChartPath.Value)
            {
                xmlProperties = xmlProperties + "<chartNumber>" + controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString() + "</chartNumber>";
                xmlProperties = xmlProperties + "<chartType>" + controller.SavedChartsModel.SelectedSavedChart.ChartType + "</chartType>";
                xmlProperties = xmlProperties + "<OwnerUUID>" + controller.SavedChartsModel.SelectedSavedChart.OwnersUuid.ToString() + "</OwnerUUID>";
            }
            // Only the multi-security path adds series data; an edit path writes neither block,
            // but the Word and PowerPoint callers return before reaching here for edits.
            if (GetWizardPath(controller) == ChartWizardPath.MultipleSecurityChartPath.Value)
            {
                foreach (MultiSecurityDefinitionItem definition in controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems)
                {
                    string securityName = definition.Security1.DisplayName;
                    // Each security and field pair adds four sibling elements with no wrapper per
                    // line, so their order alone groups a security with its field, line style 0
                    // and panel 1.
                    foreach (IField field in definition.Fields)
                    {
                        xmlProperties = xmlProperties + "<security>" + XmlUtility.FixIllegalCharacters(securityName) + "</security>";
                        xmlProperties = xmlProperties + "<field>" + field.Mnemonic + "</field>";
                        xmlProperties = xmlProperties + "<lineStyle>0</lineStyle>";
                        xmlProperties = xmlProperties + "<panel>1</panel>";
                    }
                }

                if (!controller.ShowTime)
                {
                    xmlProperties = xmlProperties + "<startdate>" + ((DateTime)controller.StartDateTime).ToString("d") + "</startdate>";
                    xmlProperties = xmlProperties + "<enddate>" + ((DateTime)controller.EndDateTime).ToString("d") + "</enddate>";
                }
                else
                {
                    xmlProperties = xmlProperties + "<startdate>" + ((DateTime)controller.StartDateTime).ToString() + "</startdate>";
                    xmlProperties = xmlProperties + "<enddate>" + ((DateTime)controller.EndDateTime).ToString() + "</enddate>";
                }

                // Periodicity and data style are written as the enums' integer values.
                xmlProperties = xmlProperties + "<periodicity>" + Convert.ToString((int)(controller.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod)) + "</periodicity>";
                xmlProperties = xmlProperties + "<dataStyle>" + Convert.ToString((int)(controller.MultiSecurityNoSpreadRatioChartsModel.ChartDataStyle)) + "</dataStyle>";

                xmlProperties = xmlProperties + "<chartNumber>-1</chartNumber>";

                var fixedTitle = XmlUtility.FixIllegalCharacters(controller.MultiSecurityNoSpreadRatioChartsModel.ChartName);
                xmlProperties = xmlProperties + "<chartTitle>" + fixedTitle + "</chartTitle>";
            }

            if (controller.ChartTheme != null)
            {
                xmlProperties = xmlProperties + "<themeuuid>" + controller.ChartTheme.UUID.ToString() + "</themeuuid>";
                xmlProperties = xmlProperties + "<themeid>" + controller.ChartTheme.ThemeId.ToString() + "</themeid>";
            }
            else
            {
                xmlProperties = xmlProperties + "<themeuuid>-1</themeuuid>";
                xmlProperties = xmlProperties + "<themeid>-1</themeid>";
            }

            // Width and height are written only for Excel; Word and PowerPoint charts get no size
            // from this XML.
            if (controller.AppType == ApplicationType.Excel)
            {
                xmlProperties = xmlProperties + "<chartcontrolwidth>" + controller.ChartControlWidth.ToString() + "</chartcontrolwidth>";
                xmlProperties = xmlProperties + "<chartcontrolheight>" + controller.ChartControlHeight.ToString() + "</chartcontrolheight>";
            }
            // The bbct_ tag is the same string RenderXLFormula passes as the BChart formula's last
            // argument, so chart and formula carry the same tag.
            xmlProperties = xmlProperties + "<userData>" + "bbct_" + guidId + "</userData>";
            xmlProperties = xmlProperties + "</properties>";

            return xmlProperties;
        }

        /// <summary>
        /// Retrieves the Chart Unique ID
        /// </summary>
        private string GetSelectedChartNumber(ChartWizardController controller, string guidId)
        {
            // Returns the saved ChartId as text, "-1" when InitializeWizardModel could not parse a
            // chart number.
            return controller.SavedChartsModel.SelectedSavedChart.ChartId.ToString();
        }

        #region Word Methods

        private void ProcessChartWizardForWord(ChartWizardController controller, string guidId)
        {
            string chartNum;

            // Editing updates the existing chart by its number and returns without building XML;
            // every other path creates a new chart named after the multi-security model's
            // ChartName.
            if (controller.ChartWizardPath == ChartWizardPath.EditChartPath)
            {
                chartNum = GetSelectedChartNumber(controller, guidId);
                // Null theme overrides become "" here, so the null defaults of
                // UpdateSelectedWordChart are not used by this caller.
                this.UpdateSelectedWordChart(chartNum, controller.SecurityOverride,
                    controller.ThemeOverrideOwnersUUID != null ? controller.ThemeOverrideOwnersUUID : "", controller.ThemeOverrideThemeID != null ? controller.ThemeOverrideThemeID : "",
                    controller.HideFooterText, controller.HideFooterDate, controller.AutoLinkSecurity);
                return;
            }

            string xmlProperties = CreateChartXMLLoad(controller, guidId);
            this.CreateWordChart(controller.MultiSecurityNoSpreadRatioChartsModel.ChartName, xmlProperties, controller.SecurityOverride,
                controller.ThemeOverrideOwnersUUID != null ? controller.ThemeOverrideOwnersUUID : "", controller.ThemeOverrideThemeID != null ? controller.ThemeOverrideThemeID : "",
                controller.HideFooterText, controller.HideFooterDate, controller.AutoLinkSecurity);

        }
        #endregion Word Methods

        #region PowerPoint Methods

        private void ProcessChartWizardForPPT(ChartWizardController controller, string guidId)
        {
            string chartNum;


            // Same split as the Word method: an edit updates the chart in place by number,
            // anything else creates one from CreateChartXMLLoad.
            if (controller.ChartWizardPath == ChartWizardPath.EditChartPath)
            {
                chartNum = GetSelectedChartNumber(controller, guidId);
                this.UpdateSelectedPPTChart(chartNum, controller.SecurityOverride,
                controller.ThemeOverrideOwnersUUID != null ? controller.ThemeOverrideOwnersUUID : "", controller.ThemeOverrideThemeID != null ? controller.ThemeOverrideThemeID : "",
                controller.HideFooterText, controller.HideFooterDate, controller.AutoLinkSecurity);
                return;
            }
            string xmlProperties = CreateChartXMLLoad(controller, guidId);
            this.CreatePPTChart(controller.MultiSecurityNoSpreadRatioChartsModel.ChartName, xmlProperties, controller.SecurityOverride,
                controller.ThemeOverrideOwnersUUID != null ? controller.ThemeOverrideOwnersUUID : "", controller.ThemeOverrideThemeID != null ? controller.ThemeOverrideThemeID : "",
                controller.HideFooterText, controller.HideFooterDate, controller.AutoLinkSecurity);


        }

        #endregion PowerPoint Methods

        #region Excel Methods

        private void ProcessChartWizardForXL(ChartWizardController controller, string guidId)
        {
            // The XML is built and the chart created within one renderer rental, at
            // controller.OriginAddress and honouring SizeAndMoveWithCell.
            this.RentExcelRenderer(delegate (ReportRendererExcelRot reportRenderer)
            {
                string xmlProperties = CreateChartXMLLoad(controller, guidId);
                CreateXLChart(reportRenderer, controller.OriginAddress, controller.SizeAndMoveWithCell, 
                    controller.MultiSecurityNoSpreadRatioChartsModel.ChartName, xmlProperties);
                return;
            });
        }
        private void ProcessChartWizardForExcel(ChartWizardController controller, string guidId)
        {
            this.RentExcelRenderer(delegate (ReportRendererExcelRot reportRenderer)
            {
                string xmlProperties = CreateBChartEx(controller, guidId);
                // Null from CreateBChartEx, meaning a formula was wanted but has no rendered
                // address, skips creation without any message.
                if (xmlProperties != null)
                {
                    CreateExcelChart(reportRenderer, xmlProperties);
                }
                return;
            });
        }

        private void RenderChartFormula(ChartWizardController controller, string guidId)
        {
            // Rents a renderer so RenderXLFormula can in turn rent the Excel application from it.
            this.RentExcelRenderer(delegate (ReportRendererExcelRot reportRenderer)
            {
                RenderXLFormula(reportRenderer, controller, guidId);
                return;
            });
        }

        private static void CreateXLChart(ReportRendererExcelRot reportRenderer, ExcelAddress address, 
            bool sizeAndMoveWithCell, string chartName, string xmlProperties)
        {
            // Each of these static helpers rents the Excel application from the renderer and calls
            // a single ExcelUtilVba routine inside the delegate.
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                ExcelUtilVba.CreateXLChart(excelApplication, address.ToString(), sizeAndMoveWithCell, chartName, xmlProperties);
                return;
            });
        }
        private static void CreateExcelChart(ReportRendererExcelRot reportRenderer, string xmlProperties)
        {
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                // Only the XML is passed; placement comes from the GShape element that
                // CreateBChartEx wrote into it.
                ExcelUtilVba.CreateExcelChartV4(excelApplication, xmlProperties);
                return;
            });
        }

        private static void RenderXLFormula(ReportRendererExcelRot reportRenderer, ChartWizardController controller, string guidId)
        {
            // Declaring things up here breaks the functional closure.
            // Writing them out in long form explicitly what we intend to use as captures.
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                int interopCount;
                int interopInterval;
                // The settings are read inside the AppSettingsWrapper scope, which is disposed
                // before any cell is written.
                using (AppSettingsWrapper.Set(null)) // use the api settings wrapper
                {
                    // A missing key falls back to 5 for InteropCount and 10 for InteropInterval; a
                    // present value is parsed with the invariant culture, and non-numeric text
                    // throws here, before the try block below.
                    string temp = System.Configuration.ConfigurationManager.AppSettings["InteropCount"];
                    if(temp != null)
                    {
                        interopCount = Convert.ToInt32(temp, CultureInfo.InvariantCulture);
                       
                    }
                    else
                    {
                        interopCount = 5;
                    }

                    temp = System.Configuration.ConfigurationManager.AppSettings["InteropInterval"];

                    if(temp != null)
                    {
                        interopInterval = Convert.ToInt32(temp, CultureInfo.InvariantCulture);                       
                    }
                    else
                    {
                        interopInterval = 10;
                    }
                }

                // The arrays are sized by GetSecurityLinesCount, which has to equal the number of
                // security and field pairs the loop visits, or the row index runs past the arrays.
                int itemCount = controller.MultiSecurityNoSpreadRatioChartsModel.GetSecurityLinesCount();
                #region Input Data
                // Each array is one column of itemCount rows, matching the Resize(itemCount, 1)
                // applied to the target ranges later.
                string[,] securityData = new string[itemCount, 1];

                string[,] securityFields = new string[itemCount, 1];
                string[,] startDateData = new string[1, 1];
                string[,] endDateData = new string[1, 1];
                string[,] periodicityData = new string[1, 1];


                int i = 0;
                foreach (MultiSecurityDefinitionItem definition in controller.MultiSecurityNoSpreadRatioChartsModel.MultiSecurityDefinitionItems)
                {
                    string securityName = definition.Security1.DisplayName;
                    foreach (IField field in definition.Fields)
                    {
                        // Example: security X with fields F1 and F2 and security Y with F3 fill
                        // rows 0 to 2 as (X, F1), (X, F2), (Y, F3).
                        securityData[i, 0] = securityName;
                        securityFields[i, 0] = field.Mnemonic;
                        i++;
                    }
                }

                string itemCountString = Convert.ToString(itemCount);

                // Dates use the same short-date or full format rule as the XML builders, chosen by
                // ShowTime.
                if (!controller.ShowTime)
                {
                    startDateData[0, 0] = ((DateTime)controller.StartDateTime).ToString("d");
                    endDateData[0, 0] = ((DateTime)controller.EndDateTime).ToString("d");
                }
                else
                {
                    startDateData[0, 0] = ((DateTime)controller.StartDateTime).ToString();
                    endDateData[0, 0] = ((DateTime)controller.EndDateTime).ToString();
                }
                // Periodicity is the enum member's name here, as in CreateBChartEx.
                periodicityData[0, 0] = controller.MultiSecurityNoSpreadRatioChartsModel.ChartPeriod.ToString();
                #endregion Input Data

                // Without a rendered formula address there is nowhere to write, so the method
                // returns after building the input arrays and before touching any cell.
                if (controller.RenderedFormulaAddress == null)
                {
                    return;
                }

                #region Subset of data transfer
                String bchart_str;
                // Each array is wrapped as report data and then as a layout so ReportRendererExcel
                // can write it with OnReportLayout.
                IReportData dataSecurityData = new ReportDataAdaptor(securityData);
                IReportData dataSecurityFields = new ReportDataAdaptor(securityFields);
                IReportData dataStartDateData = new ReportDataAdaptor(startDateData);
                IReportData dataEndDateData = new ReportDataAdaptor(endDateData);
                IReportData dataPeriodicityData = new ReportDataAdaptor(periodicityData);

                IReportLayout layoutSecurityData = new ReportLayoutAdaptor(dataSecurityData);
                IReportLayout layoutSecurityFields = new ReportLayoutAdaptor(dataSecurityFields);
                IReportLayout layoutStartDateData = new ReportLayoutAdaptor(dataStartDateData);
                IReportLayout layoutEndDateData = new ReportLayoutAdaptor(dataEndDateData);
                IReportLayout layoutPeriodicityData = new ReportLayoutAdaptor(dataPeriodicityData);
                #endregion Subset of data transfer

                #region Write Value and Char 

                // as we examine formulas Write + Wizard become one and structured cell values go away
                ReportRendererExcel formularRenderer = new ReportRendererExcel(excelApplication, interopCount, interopInterval);

                #region Cell Address references
                // All inputs sit next to the formula cell. Going by the column-then-row order
                // SetCellRangeProtection passes to OffsetBy, a formula in A1 puts the start date
                // in A2, end date in B2, periodicity in C2, and securities and fields from A3 and
                // B3 down.
                ExcelAddress securityDataAddress = controller.RenderedFormulaAddress.OffsetBy(0, 2);
                ExcelAddress chartfieldAddress = controller.RenderedFormulaAddress.OffsetBy(1, 2);
                ExcelAddress startDateDataAddress = controller.RenderedFormulaAddress.OffsetBy(0, 1);
                ExcelAddress endDateDataAddress = controller.RenderedFormulaAddress.OffsetBy(1, 1);
                ExcelAddress periodicityDataAddress = controller.RenderedFormulaAddress.OffsetBy(2, 1);
                #endregion Cell Address references

                // Starts false so the finally block still has a value to restore if reading
                // ScreenUpdating throws.
                bool oldScreenUpdatingValue = false;

                try
                {
                    oldScreenUpdatingValue = excelApplication.ScreenUpdating;
                    // Screen updating stays off while the cells and the formula are written, and
                    // is restored in finally whatever happens.
                    excelApplication.ScreenUpdating = false;

                    formularRenderer.OnReportLayout(securityDataAddress, layoutSecurityData);

                    formularRenderer.OnReportLayout(chartfieldAddress, layoutSecurityFields);

                    formularRenderer.OnReportLayout(startDateDataAddress, layoutStartDateData);

                    formularRenderer.OnReportLayout(endDateDataAddress, layoutEndDateData);

                    formularRenderer.OnReportLayout(periodicityDataAddress, layoutPeriodicityData);

                    // After the values are written, the two single-cell addresses are widened to
                    // itemCount rows so the formula covers every line. Example: formula in A1 with
                    // three lines gives A3:A5 and B3:B5.
                    securityDataAddress = securityDataAddress.Resize(itemCount, 1);
                    chartfieldAddress = chartfieldAddress.Resize(itemCount, 1);
                    string prefix = "bbct_";
                    // Double quotes in the chart name are doubled to stay valid inside the Excel
                    // string literal, and a null name becomes "". Example: Rates "Q" is written as
                    // "Rates ""Q""".
                    bchart_str = "=BChart(" + securityDataAddress.ToString() + ", " + chartfieldAddress.ToString() + ", " + startDateDataAddress.ToString() + ", " + endDateDataAddress.ToString() + ", \"" + (controller.MultiSecurityNoSpreadRatioChartsModel.ChartName ?? "").Replace("\"", "\"\"") + "\", " + periodicityDataAddress.ToString() + ", \"" + prefix + guidId + "\")";

                    CommandVBA calcResizeFormula = new CommandVBA(delegate()
                        {
                            ExcelUtilVba.SetFormulaOrArray(excelApplication, controller.RenderedFormulaAddress.ToString(), bchart_str);
                        });

                    // The formula write is wrapped in a CommandVBA and run through
                    // ExecuteCommandRepeat with the configured count and interval.
                    calcResizeFormula.ExecuteCommandRepeat(interopCount, interopInterval);

                    // The finally block then sets ScreenUpdating back to the value read at the
                    // start, so this true only lasts until then.
                    excelApplication.ScreenUpdating = true;
                }
                catch(Exception ex)
                {
                    //We have seen a few instances where a formula fails to render and we dont have any logging or telemetry so catch the fest out sure.
                    LOGGER.Trace("Failed to Render BChart Formula due to error {0}", ex.ToString());
                }
                finally
                {
                    excelApplication.ScreenUpdating = oldScreenUpdatingValue;
                }
                #endregion

                return;
            });
        }

        private static void SetCompletion(ReportRendererExcelRot reportRenderer)
        {
            // Resets the Excel status bar and then shows the completion message box, each in its
            // own rental.
            reportRenderer.RentExcelApplication(ExcelUtilVba.ResetStatusBar);
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                ExcelUtilVba.MsgBox(excelApplication, "Fundamentals Workbook Generation Complete.\r\n\r\nRight click on any number and select \"Show Talrotro Transparency\"" +
                    "\r\nor select \"Data Transparency\" from the Talrotro menu\r\nto launch the Talrotro Transparency Task Pane.");
            });
        }

        private static bool TestForDuplicateXLChartName(ReportRendererExcelRot reportRenderer, string chartName)
        {
            bool results = false;
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                // The result is captured from the delegate; false is returned if the rental never
                // runs it.
                results = ExcelUtilVba.TestForDuplicateXLChartName(excelApplication, chartName);
                return;
            });
            return results;
        }
        /// <summary>
        /// To get a unique ID for the workbook
        /// </summary>
        /// <param name="reportRenderer">To read the workbook properties</param>
        /// <returns>Workbook UID.</returns>
        private static string GetUniqueId(ReportRendererExcelRot reportRenderer)
        {
            string results = "";
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                // Returns "" if the delegate never runs; FinishWizard then builds tags from the
                // bare prefix.
                results = ExcelUtilVba.GetUniqueId(excelApplication);
            });
            return results;
        }

        private static void SetCellRangeProtection(ReportRendererExcelRot reportRenderer, ExcelAddress address, IReportLayout layout)
        {
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                // Each layout item is offset from the base address by its TopLeft, passed column
                // then row, resized to its data's rows and columns, and locked.
                for (int i = 0; i < layout.Count; ++i)
                {
                    IReportData data = layout.Values(i);
                    Offset offset = layout.TopLeft(i);
                    ExcelAddress addr = address.OffsetBy(offset.col, offset.row);
                    addr = addr.Resize(data.Rows, data.Columns);
                    ExcelUtilVba.SetCellRangeProtection(excelApplication, addr.ToString(), true);
                }
            });
        }

        private static void SetCellSheetProtectionOff(ReportRendererExcelRot reportRenderer, string sheetName)
        {
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                ExcelUtilVba.SetCellSheetProtection(excelApplication, sheetName, false);
            });
        }

        private static void AutoFitProtectSheet(ReportRendererExcelRot reportRenderer, string sheetName)
        {
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                // Autofits the used range first and then protects the sheet, both within one
                // rental.
                ExcelUtilVba.AutoFitUsedRange(excelApplication);
                ExcelUtilVba.SetTalrotroProtectSheet(excelApplication, sheetName, true);
            });
        }

        private static void HideProtectSheet(ReportRendererExcelRot reportRenderer, string markerSheetName)
        {
            reportRenderer.RentExcelApplication(delegate (Microsoft.Office.Interop.Excel.Application excelApplication)
            {
                // Hides the marker sheet and then protects it.
                ExcelUtilVba.SetTalrotroHideSheet(excelApplication, markerSheetName, true);
                ExcelUtilVba.SetTalrotroProtectSheet(excelApplication, markerSheetName, true);
            });
        }

        private static ExcelAddress OffsetTopLeft(ExcelAddress address, FundamentalsLayoutOptionsModel.ReportDir direction, IReportLayout layout)
        {
            // Shifts the address right by the widest layout item plus one column and leaves the
            // row unchanged. Example: items 3 and 5 columns wide give a shift of 6; an empty
            // layout leaves the address as it is.
            int maxWidth = 0;
            for (int i = 0; i < layout.Count; i++)
            {
                int columns = layout.Values(i).Columns + 1;
                if (columns > maxWidth) maxWidth = columns;
            }
            return address.OffsetBy(maxWidth, 0);
        }

        /// <summary>
        /// GetChartParameter is the method used to get all the parameters for all chart workflow which are Templates,Single , multisecurity and Dragdrop
        /// </summary>
        /// <returns>string array with parameters cookie, version, original address, current region and chart options</returns>
        private string[] GetChartParameter()
        {
            string currentAddress = String.Empty;
            string currentRegion = String.Empty;
            string rotCookie = String.Empty;
            string officeAppVersion = String.Empty;
            // Placed at index 4 in every array except the Excel drag-drop one, where index 4
            // carries the real chart number.
            const string CHART_NUMBER = "3";    // a string containing the hardcoded chart number
            string sChartLaunchMode = "ImportChart";
            string chartNumber = String.Empty;
            string chartType = string.Empty;
            string chartUUID = string.Empty;
            string SecurityOverride = string.Empty;
            string HideFooterText = string.Empty;
            string HideFooterDate = string.Empty;
            string AutoLinkSecurity = string.Empty;

            string ThemeOverrideOwnersUUID = string.Empty;
            string ThemeOverrideThemeID = string.Empty;

            Talrotro.Util.ServiceAdapters.OfficeApplicationType officeType = Talrotro.Util.ServiceAdapters.OfficeApplicationType.Undefined;
            string[] parameters = null;

            rotCookie = RotCookie;
            officeAppVersion = OfficeAppVersion;
            officeType = OfficeType;

            if (ActivationParameters != null)
            {
                // Each TryGetValue call replaces the initial value, since an out argument is
                // always assigned, even when the key is missing; the ImportChart default therefore
                // holds only when ActivationParameters is null.
                ActivationParameters.TryGetValue("ChartNumber", out chartNumber);
                ActivationParameters.TryGetValue("ChartType", out chartType);
                ActivationParameters.TryGetValue("ChartUUID", out chartUUID);
                ActivationParameters.TryGetValue("SecurityOverride", out SecurityOverride);
                ActivationParameters.TryGetValue("HideFooterText", out HideFooterText);
                ActivationParameters.TryGetValue("HideFooterDate", out HideFooterDate);
                ActivationParameters.TryGetValue("AutoLinkSecurity", out AutoLinkSecurity);
                ActivationParameters.TryGetValue("ThemeOverrideOwnersUUID", out ThemeOverrideOwnersUUID);
                ActivationParameters.TryGetValue("ThemeOverrideThemeID", out ThemeOverrideThemeID);
                // The launch mode comes from the reserved URL-path key and decides both the array
                // layout below and the wizard path in InitializeWizardModel.
                ActivationParameters.TryGetValue(Talrotro.Util.ServiceAdapters.UserInterfaceHostMessages.ReservedKeyURLPath, out sChartLaunchMode);
            }

            // Only Excel, PowerPoint and Word set currentAddress; an Undefined type keeps "", gets
            // the non-Excel layout below and then lands in the Excel branch of
            // InitializeWizardModel.
            switch (officeType)
            {
                case Talrotro.Util.ServiceAdapters.OfficeApplicationType.Excel:
                    // For Excel the selected cell address comes from the activation parameters,
                    // and the current region around it is read from the running instance that
                    // RotCookie identifies.
                    ActivationParameters.TryGetValue(Talrotro.Util.ServiceAdapters.UserInterfaceHostMessages.ReservedKeyExcelAddress, out currentAddress);
                    if (currentAddress != null && officeType == Talrotro.Util.ServiceAdapters.OfficeApplicationType.Excel)
                    {
                        RunningTableUtil.RentExcelInstance(RotCookie, delegate (global::Microsoft.Office.Interop.Excel.Application app)
                        {
                            currentRegion = ExcelUtilVba.GetCurrentRegion(app, currentAddress);
                        });
                    }
                    break;
                case Talrotro.Util.ServiceAdapters.OfficeApplicationType.PowerPoint:
                    currentAddress = "POWERPOINT";
                    break;
                case Talrotro.Util.ServiceAdapters.OfficeApplicationType.Word:
                    currentAddress = "WORD";
                    break;
            }

            // Excel drag-drop adds chart type and UUID at indexes 7 and 8, for 9 entries; the
            // other Excel modes stop at the launch mode, 7 entries, and carry the current region
            // at index 3.
            if (officeType == Talrotro.Util.ServiceAdapters.OfficeApplicationType.Excel)
            {
                if (sChartLaunchMode == "DragDropChart")
                {
                    parameters = new string[] { currentAddress, rotCookie, "ChartWizard", currentRegion,
                    chartNumber, officeAppVersion, sChartLaunchMode, chartType, chartUUID};
                }
                else
                {
                    parameters = new string[] { currentAddress, rotCookie, "ChartWizard", currentRegion,
                    CHART_NUMBER, officeAppVersion, sChartLaunchMode};
                }
            }
            else
            {
                // A non-Excel edit puts the chart number at index 3 and appends type, UUID,
                // security override, footer, auto-link and theme override values at 7 to 14, for
                // 15 entries; other modes use "" at index 3 and 7 entries.
                if (sChartLaunchMode == "EditChart")
                {
                    parameters = new string[] { currentAddress, rotCookie, "ChartWizard", chartNumber,
                    CHART_NUMBER, officeAppVersion, sChartLaunchMode, chartType, chartUUID,
                    SecurityOverride, HideFooterText, HideFooterDate, AutoLinkSecurity, ThemeOverrideOwnersUUID, ThemeOverrideThemeID};
                }
                else
                {
                    parameters = new string[] { currentAddress, rotCookie, "ChartWizard", "",
                    CHART_NUMBER, officeAppVersion, sChartLaunchMode};
                }
            }

            // Every branch above assigns an array, so the result is never null.
            return parameters;
        }
        #endregion Excel Methods
    }
}
