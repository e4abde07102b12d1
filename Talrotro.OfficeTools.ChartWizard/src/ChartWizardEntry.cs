using Microsoft.ApplicationBlocks.UIProcess;
using System;
using System.ComponentModel;
using ApiV3DataAdaptor.Metering;

namespace Talrotro.OfficeTools.ChartWizard
{

    /// <summary>
    /// this class is creating a child form and embedding the wizard user control in it
    /// </summary>
    public partial class ChartWizardMainWindow : System.Windows.Controls.UserControl
    {
        private ChartWizardLauncher chartWizard;

        /// <summary>
        /// Create root element for the plugin.
        /// </summary>
        /// <param name="cookie"></param>
        /// <returns>root element</returns>
        public static System.Windows.UIElement CreateRootElement(object cookie)
        {
            return new ChartWizardMainWindow(cookie);
        }

        /// <summary>
        /// the constructor of the child form. when initiaing the form it calls the sc wizard launcher for initiaition and
        /// set the child windows of the wizard form to the wpf form
        /// </summary>
        /// <param name="smartClientCookie"></param>
        public ChartWizardMainWindow(object smartClientCookie)
        {
            InitializeComponent();
            // One open event is sent per window, each with a new Guid.
            ToolMetering.SendBevoEvent("chart-library", System.Guid.NewGuid(), true, "OPEN", "");
            chartWizard = new ChartWizardLauncher(smartClientCookie);
            
            // The Windows Forms container for the navigator's current task is hosted inside this
            // WPF control. The launcher must therefore be constructed before this line so that
            // Navigator and CurrentState exist.
            windowsFormsHost.Child = chartWizard.Navigator.ViewManager.GetContainer(chartWizard.Navigator.CurrentState.TaskId);
            // Prevent initial ribbon display flick.
            this.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// Represents a chart in the chart list.
    /// </summary>
    class ChartElement
    {
        /// <summary>
        /// This constructor is a initializer for loading bl charts in chart list in delete charts window and properties window.
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="chartName"></param>
        /// <param name="chartType"></param>
        /// <param name="dateAccessed"></param>
        /// <param name="shortcut"></param>
        /// <param name="chartUuid"></param>
        public ChartElement(int chartId, string chartName, string chartType, int dateAccessed, string shortcut, int chartUuid)
        {
            this.ChartId = chartId;
            this.ChartName = chartName;
            this.ChartType = chartType;
            this.DateAccessed = dateAccessed;
            // If TryParse fails, it sets temp to 0, not -1, so a null or non-numeric shortcut
            // becomes 0.
            int temp = -1;
            int.TryParse(shortcut, out temp);
            this.Shortcut = temp;
            this.ChartUuid = chartUuid;
        }
        
        /// <summary>
        /// property of ChartId
        /// </summary>
        public int ChartId { get; set; }

        /// <summary>
        /// property of ChartName
        /// </summary>
        public string ChartName { get; set; }

        /// <summary>
        /// property of ChartType
        /// </summary>
        public string ChartType { get; set; }

        /// <summary>
        /// property of DateAccessed
        /// </summary>
        public int DateAccessed { get; set; }

        /// <summary>
        /// property of Shortcuts
        /// </summary>
        public int Shortcut { get; set; }

        /// <summary>
        /// property of ChartUuid
        /// </summary>
        public int ChartUuid { get; set; }
    }
}
namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// This class is for share chart list.
    /// Implementes INotifyPropertyChanged in order to trigger click action.
    /// </summary>
    class SharedChartElement : INotifyPropertyChanged
    {
        /// <summary>
        /// Represents a chart in the chart list.
        /// </summary>
        public SharedChartElement(int chartId, string chartName)
        {
            this.ChartId = chartId;
            this.ChartName = chartName;
            this.IsCheckedForShared = false;

        }

        /// <summary>
        /// Represents a chart with a is shared check mark. True means the chart is sharable.
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="chartName"></param>
        /// <param name="Shared">True: Shared; False: Not Shared</param>
        public SharedChartElement(int chartId, string chartName, bool Shared)
        {
            this.ChartId = chartId;
            this.ChartName = chartName;
            this.IsCheckedForShared = Shared;

        }
        
        /// <summary>
        /// property of ChartId
        /// </summary>
        public int ChartId { get; set; }
       
        /// <summary>
        /// property of ChartName
        /// </summary>
        public string ChartName { get; set; }

        bool isShared;
        public bool IsCheckedForShared
        {
            get { return isShared; }
            set
            {
                // The event is raised only on an actual change, so assigning the same value again
                // does not notify bindings.
                if (isShared != value)
                {
                    isShared = value;
                    OnPropertyChanged("IsCheckedForShared");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// event handler
        /// </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// Represent the tag information in tag manager access for the tags that are different and new.
    /// Id is -1 only when it's a new tag, else it has not be assigned.
    /// </summary>
    class TagInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tagid"></param>
        /// <param name="tagname"></param>
        /// <param name="visible"></param>
        public TagInfo(int tagid, string tagname, bool visible)
        {
            Id = tagid;
            Name = tagname;
            IsVisible = visible;
        }
        /// <summary>
        /// property of tag Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// property of tag name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Visibility for the check box. Flase always defaults to checked status.
        /// </summary>
        public bool IsVisible { get; set; }

    }
}
namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// This is store theme as object.
    /// </summary>
    public class ThemeInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="themeId"></param>
        /// <param name="themeName"></param>
        /// <param name="sourceType"></param>
        /// <param name="isGDefault"></param>
        public ThemeInfo(int uuid, int themeId, string themeName, string sourceType, bool isGDefault)
        {
            ThemeId = themeId;
            ThemeName = themeName;
            SourceType = sourceType;
            UUID = uuid;
            IsGDefault = isGDefault;
        }
        public int ThemeId { get; set; }
        public int UUID { get; set; }
        public string ThemeName { get; set; }
        public bool IsGDefault { get; set; }
        public string SourceType { get; set; }

        public override string ToString()
        {
            return ThemeName;
        }
        public bool IsThemeEqual(string input)
        {
            // The expected form is "uuid:themeId", for example "12:5". Any other number of parts
            // returns false. Both parts are compared as exact strings against the ints, so "012:5"
            // does not match UUID 12.
            string[] pair = input.Split(':');
            if (pair.Length == 2)
            {
                if (pair[0] == UUID.ToString())
                {
                    return (pair[1] == ThemeId.ToString());
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        public bool IsThemeEqual(ThemeInfo t)
        {
            // Equality depends only on ThemeId and UUID; name, source and default flag are
            // ignored. Passing a null t throws.
            if (this.ThemeId == t.ThemeId && this.UUID == t.UUID)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public void Clear()
        {
            // This resets the theme to the same state as new ThemeInfo(0, 0, "", "", false).
            ThemeId = 0;
            ThemeName = "";
            SourceType = "";
            UUID = 0;
            IsGDefault = false;
        }
    }
}
namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// This is store workspace as object.
    /// </summary>
    class WorkspaceInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uuid"></param>
        /// <param name="id"></param>
        /// <param name="shortcut"></param>
        /// <param name="membershipType"></param>
        /// <param name="name"></param>
        public WorkspaceInfo(string uuid, string id, string shortcut, string membershipType, string name)
        {
            Uuid = uuid;
            Id = id;
            Shortcut = shortcut;
            MembershipType = membershipType;
            Name = name;
        }
        public string Uuid { get; set; }
        public string Id { get; set; }
        public string Shortcut { get; set; }
        public string MembershipType { get; set; }
        public string Name { get; set; }
    }
}
namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// It implements IOfficeComponent interface for managing presentations.
    /// </summary>
    public partial class PowerPointComponent : IOfficeComponent, IDisposable
    {
        /// <summary>
        /// Holds component cookie (for powerpoint, it is the running table of active powerpoint application).
        /// </summary>
        private string _powerPointCookie;

        /// <summary>
        /// For passing exception related error message.
        /// </summary>
        private string _lastError;

        /// <summary>
        /// Boolen for whether there is form dirty.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Represent powerpoint application.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Application _powerPointApp;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="powerPointCookie"></param>
        public PowerPointComponent(string powerPointCookie)
        {
            _powerPointCookie = powerPointCookie;
        }

        /// <summary>
        /// Try to retrieve the full path and name of active powerpoint presentation.
        /// </summary>
        /// <param name="applicationMoniker"></param>
        /// <param name="path">(out), it's full path of active presentation, empty string if not found.</param>
        /// <param name="doc">(out), it's name of active presentation, empty string if not found</param>
        /// <returns>True if successfully retrieved full path and name of active presentation; Otherwise return false.</returns>
        public static bool TryGetPathAndDocument(string applicationMoniker, out string path, out string doc)
        {
            bool succeeded = false;

            // The out parameters must be assigned before any return. They start empty, so a failed
            // lookup leaves them as empty strings rather than null.
            path = string.Empty;
            doc = string.Empty;

            // The lambda writes to these locals, and they are copied into the out parameters only
            // after the call returns. Lambdas cannot capture out parameters, which is why the
            // locals are needed.
            string localPath = string.Empty;
            string localDoc = string.Empty;

            // The lambda also assigns succeeded, and this assignment combines it with the return
            // value of RentPowerPointApplicationSafe. The method returns true only when the action
            // did not throw and ActivePresentation was actually read.
            succeeded =
                RentPowerPointApplicationSafe(
                applicationMoniker,
                ((app) =>
                    {
                        if (app.ActivePresentation != null)
                        {
                            localDoc = app.ActivePresentation.Name;
                            // The directory comes from the BBPath macro, not from the Presentation
                            // object. For a presentation that has never been saved, the path may
                            // come back empty, in which case the result is just the name.
                            localPath = System.IO.Path.Combine(PowerPointUtilVba.Path(app), localDoc);

                            succeeded = true;
                        }
                    })) && succeeded;

            if (succeeded)
            {
                path = localPath;
                doc = localDoc;
            }

            return succeeded;
        }

        /// <summary>
        /// Try to retrieve powerpoint application from Running Table,
        /// then invoke the lambda function 'action' with powerpoint app.
        /// </summary>
        /// <param name="cookie"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private static bool RentPowerPointApplicationSafe(string cookie, Action<Microsoft.Office.Interop.PowerPoint.Application> action)
        {
            Microsoft.Office.Interop.PowerPoint.Application app;
            try
            {
                // The cookie names a running-table entry. If that lookup throws a COMException,
                // the code falls back to whatever PowerPoint instance is registered as active. If
                // the fallback also fails, the method returns false.
                app = (Microsoft.Office.Interop.PowerPoint.Application)Talrotro.Util.RunningTableUtil.GetObject(cookie);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                try
                {
                    app = (Microsoft.Office.Interop.PowerPoint.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("PowerPoint.Application");
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    return false;
                }
            }

            try
            {
                // Any exception thrown inside the action is swallowed and reported as false.
                // Callers can tell only that something failed, not why.
                action(app);
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Retrieve powerpoint application from Running Table.
        /// </summary>
        /// <param name="cookie"></param>
        /// <returns></returns>
        private Microsoft.Office.Interop.PowerPoint.Application RentPowerPointApplication(string cookie)
        {
             // rent PowerPoint application from RunningTable
            try
            {
                return (Microsoft.Office.Interop.PowerPoint.Application)Talrotro.Util.RunningTableUtil.GetObject(cookie);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return (Microsoft.Office.Interop.PowerPoint.Application)
                     System.Runtime.InteropServices.Marshal.GetActiveObject("PowerPoint.Application");
        }
        }

        /// <summary>
        /// Get active presentation path, make default presentation if no file is opened, also get full name.
        /// </summary>
        /// <returns></returns>
        private string GetCurrentFileName()
        {
            //get the filename of the active presentation
            string strName = "";
            // An empty path from the BBPath macro is treated as "never saved", so the method
            // returns an empty name. CheckBeforeSaving relies on exactly this empty result.
            if (PowerPointUtilVba.Path(_powerPointApp) != "")
            {
                strName = PowerPointUtilVba.FullName(_powerPointApp);
            }

            return strName;
        }

        /// <summary>
        /// Callback function - raised when a presentation is opened.
        /// Now only uses to check when active presentation changed.
        /// </summary>
        /// <param name="Pr"></param>
        private void _powerPointApp_PresentationOpen(Microsoft.Office.Interop.PowerPoint.Presentation Pr)
        {
            if (this.OnComponentOpen != null)
            {
                this.OnComponentOpen(this, new OnComponentOpenEventArgs(Pr.Name));
            }
        }

        /// <summary>
        /// Last used powerpoint error message.
        /// </summary>
        public string LastError
        {
            get { return _lastError; }
        }

        /// <summary>
        /// Represents whether the powerpoint presentation is dirty or not.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Open powerpoint presentation file.
        /// It will create a new powerpoint app, if there is no currently active app.
        /// </summary>
        /// <param name="filePath"></param>
        public void Open(string filePath)
        {
            try
            {
                RentPowerPointApp();
                PowerPointUtilVba.OpenPresentation(_powerPointApp, filePath);
            }
            catch (System.Runtime.InteropServices.COMException com)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to open the Presentation {0}", filePath), com);
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to open the Presentation {0}", filePath), ex);
            }
        }


        public bool CheckBeforeSaving()
        {
            try
            {
                RentPowerPointApp();
                // An unsaved-to-disk presentation is checked first. It reports a different message
                // and does not set _isDirty.
                if (GetCurrentFileName() == string.Empty)
                {
                    _lastError = "Your workbook is not saved. Please save it before continuing.";
                    return false;
                }
                else if (_powerPointApp.ActivePresentation.Saved != Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    _lastError = string.Format("Do you want to save the changes you made to {0}", _powerPointApp.ActivePresentation.Name);
                    _isDirty = true;
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                _lastError = "Failed to save the active workbook";
                ChartWizardLauncher.LOGGER.ErrorException(_lastError, e);
                return false;
            }
        }

        /// <summary>
        /// Returns false if the active presentation already has the given name; otherwise true.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool CheckBeforeOpening(string fileName)
        {
            try
            {
                RentPowerPointApp();
                // The comparison is case-insensitive and ignores surrounding whitespace. For
                // example, " Deck.PPTX" matches "deck.pptx". Only the name is compared, never the
                // folder.
                if (_powerPointApp.ActivePresentation.Name.ToLower().Trim() == fileName.ToLower().Trim())
                {
                    _lastError = string.Format("A document with the name '{0}' is already open. You cannot open two documents with the same name, even if the documents are in different folders. To open the selected document, you should close the document that's currently open."
                        , fileName);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                _lastError = "Failed to validate workbook before open";
                ChartWizardLauncher.LOGGER.ErrorException(_lastError, e);
                return false;
            }
        }

        /// <summary>
        /// Save the active presentation.
        /// </summary>
        public void SaveLocally()
        {
            // Saved is forced to false before Save so that PowerPoint writes the file even when it
            // considers the presentation unchanged. There is no try block here, so a missing app
            // or presentation throws to the caller.
            _powerPointApp.ActivePresentation.Saved = Microsoft.Office.Core.MsoTriState.msoFalse;
            _powerPointApp.ActivePresentation.Save();
        }

        /// <summary>
        /// Retrieve powerpoint component name.
        /// </summary>
        public string ActiveComponentName
        {
            get
            {
                RentPowerPointApp();
                if (_powerPointApp != null)
                {
                    // ActiveComponentName returns an empty string when there is no app or no
                    // presentation.
                    if (_powerPointApp.ActivePresentation == null)
                    {
                        return string.Empty;
                    }
                    return _powerPointApp.ActivePresentation.Name;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the path of active powerpoint component.
        /// </summary>
        public string ActiveComponentPath
        {
            get
            {
                RentPowerPointApp();
                if (_powerPointApp != null)
                {
                    if (_powerPointApp.ActivePresentation == null)
                        return string.Empty;
                    return System.IO.Path.Combine(PowerPointUtilVba.Path(_powerPointApp), _powerPointApp.ActivePresentation.Name);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Delete the presentation's custom property.
        /// </summary>
        /// <param name="propertyName">Name of the custom property that needs to be deleted</param>
        public void DeleteCustomProperty(string propertyName)
        {
            try
            {
                // A null or empty name is a no-op. Every macro failure is logged and swallowed, so
                // callers never see an exception.
                if (string.IsNullOrEmpty(propertyName))
                {
                    return;
                }
                RentPowerPointApp();
                if (_powerPointApp != null)
                {
                    PowerPointUtilVba.DeleteCustomProperty(_powerPointApp, propertyName);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to delete custom property {0}", propertyName), ex);
            }
        }

        /// <summary>
        /// Set custom property on the document properties of the presentation.        
        /// </summary>
        /// <param name="propertyName">Name of the custom property</param>
        /// <param name="propertyValue">Value of the custom property</param>
        public void SetCustomProperty(string propertyName, string propertyValue)
        {
            try
            {
                // Both the name and the value must be non-empty. An empty value causes the call to
                // be skipped silently, so this method cannot store an empty string as a property
                // value.
                if (string.IsNullOrEmpty(propertyName) || string.IsNullOrEmpty(propertyValue))
                {
                    return;
                }
                RentPowerPointApp();
                if (_powerPointApp != null)
                {
                    PowerPointUtilVba.SetCustomProperty(_powerPointApp, propertyName, propertyValue);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to set custom property {0} and the value {1}", propertyName, propertyValue), ex);
            }
        }

        /// <summary>
        /// Get custom property 'propertyName' from the presentation's property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns>Value of the custom property, 'propertyName'.</returns>
        public string GetCustomPropertyValue(string propertyName)
        {
            try
            {
                // Every failure path returns an empty string, so callers cannot distinguish a
                // missing property from an error.
                if (string.IsNullOrEmpty(propertyName))
                {
                    return string.Empty;
                }

                RentPowerPointApp();
                if (_powerPointApp != null)
                {
                    return PowerPointUtilVba.GetCustomPropertyValue(_powerPointApp, propertyName);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException
                   (string.Format("Failed to get the value of the custom property {0}", propertyName), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Create a new chart on active powerpoint.
        /// </summary>
        /// <param name="chartName"></param>
        /// <param name="xmlProperties"></param>
        /// <param name="securityOverride"></param>
        public void CreatePPTChart(string chartName, string xmlProperties, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "", string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            try
            {
                RentPowerPointApp();
                if (_powerPointApp != null)
                {
                    // The optional arguments default to empty strings and are passed straight to
                    // the macro in the same positions as the parameters. Any reordering here must
                    // match the macro's signature.
                    PowerPointUtilVba.CreatePPTChart(_powerPointApp, chartName, xmlProperties, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID, hideFooterText, hideFooterDate, autoLinkSecurity);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to create chart in powerpoint."), ex);
            }
        }
        /// <summary>
        /// Update a chart on active powerpoint.
        /// </summary>
        /// <param name="chartNum"></param>
        /// <param name="securityOverride"></param>
        public void UpdateSelectedPPTChart(string chartNum, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "", string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            try
            {
                RentPowerPointApp();
                if (_powerPointApp != null)
                {
                    // The macro receives seven arguments in this exact order, with chartNum first.
                    PowerPointUtilVba.UpdateSelectedPPTChart(_powerPointApp, chartNum, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID, hideFooterText, hideFooterDate, autoLinkSecurity);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to update selected chart in powerpoint."), ex);
            }
        }

        /// <summary>
        /// Gets a unique id based on the host name and process id combination.
        /// </summary>
        public string GetUniqueId()
        {
            try
            {
                RentPowerPointApp();
                
                if (_powerPointApp != null)
                {
                    return PowerPointUtilVba.GetUniqueId(_powerPointApp);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to get unique id for a chart in powerpoint."), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Get component type - PowerPoint.
        /// </summary>
        public ApplicationType AppType
        {
            get { return ApplicationType.PowerPoint; }
        }

        #region IDisposable Members
        /// <summary>
        /// Raised when a presentation is opened.
        /// </summary>
        public event OnComponentOpenHandler OnComponentOpen;

        /// <summary>
        /// Disposes powerpoint app.
        /// </summary>
        public void Dispose()
        {
            if (_powerPointApp != null)
            {
                // The reference is passed by ref so that the helper can release the COM object and
                // clear the field.
                Talrotro.Util.Excel.ExcelUtil.Release<Microsoft.Office.Interop.PowerPoint.Application>(ref _powerPointApp);
            }
        }

        #endregion

        #region IOfficeComponent Members
        /// <summary>
        /// Creates one presentation, if need.
        /// </summary>
        public void ActivateNewComponent()
        {
            RentPowerPointApp();
            // A presentation is added only when none is open. msoTrue requests a visible window.
            if (_powerPointApp.Presentations.Count < 1)
            {
                _powerPointApp.Presentations.Add(Microsoft.Office.Core.MsoTriState.msoTrue);
            }
        }

        /// <summary>
        /// Returns active powerpoint presentation object.
        /// </summary>
        public object ActiveComponent
        {
            get
            {
                RentPowerPointApp();
                // There is no null check here. If no presentation is active, the resulting COM
                // error propagates to the caller.
                return _powerPointApp.ActivePresentation;
            }
        }

        #endregion
    }
}
namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// This class provides a set of utilities for PowerPoint VBA that are used to retrieve information from PowerPoint.
    /// </summary>
    public static class PowerPointUtilVba
    {
        
        /// <summary>
        /// Exception thrown when calling a member on a PowerPoint object gave an error.
        /// </summary>
        public class VbeException : System.Runtime.InteropServices.COMException
        {
            /// <summary>
            /// The HRESULT is the error code returned by the macro, passed through as an int.
            /// </summary>
            public VbeException(int errorCode)
                : base("VBE error", errorCode)
            {
            }
        }

        private static readonly System.Reflection.Missing missing = System.Reflection.Missing.Value;


        /// <summary>
        /// Gets the full name of the active presentation under arguments app.
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static string FullName(Microsoft.Office.Interop.PowerPoint.Application app)
        {
            // Each helper calls a macro by name through Application.Run. The macros must exist in
            // a loaded presentation or add-in, otherwise Run throws a COMException.
            object[] paras = { };
            string fullName = app.Run("BBFullName", paras);
            return fullName;
        }

        /// <summary>
        /// Gets the path of the active presentation under arguments app.
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static string Path(Microsoft.Office.Interop.PowerPoint.Application app)
        {
            object[] paras = { };
            string path = app.Run("BBPath", paras);
            return path;
        }

        /// <summary>
        /// Opens a Powerpoint presentation.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="path"></param>
        public static void OpenPresentation(Microsoft.Office.Interop.PowerPoint.Application app, string path)
        {
            object[] paras = { path };
            app.Run("BBOpenPresentation", paras);
        }

        /// <summary>
        /// Sets custom properties on the powerpoint document.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="propertyValue">Value of the property</param>
        public static void SetCustomProperty(Microsoft.Office.Interop.PowerPoint.Application app, string propertyName, string propertyValue)
        {
            object[] paras = { propertyName, propertyValue };
            app.Run("SetCustomProperty", paras);
        }

        /// <summary>
        /// Deletes a custom property from the document properties.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="propertyName">Name of the property</param>
        public static void DeleteCustomProperty(Microsoft.Office.Interop.PowerPoint.Application app, string propertyName)
        {
            object[] paras = { propertyName };
            app.Run("DeleteCustomProperty", paras);
        }

        /// <summary>
        /// Gets the value for the custom property.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="app"></param>
        public static string GetCustomPropertyValue(Microsoft.Office.Interop.PowerPoint.Application app, string propertyName)
        {
            object[] paras = { propertyName };
            string value = app.Run("GetCustomPropertyValue", paras);
            return value;
        }

        public static void CreatePPTChart(Microsoft.Office.Interop.PowerPoint.Application app, string chartName, string xmlProperties, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "", string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            object[] paras = { chartName, xmlProperties, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID, hideFooterText, hideFooterDate, autoLinkSecurity };
            app.Run("CreatePPTChart", paras);
        }

        public static void UpdateSelectedPPTChart(Microsoft.Office.Interop.PowerPoint.Application app, string chartNum, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "", string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            // Unlike CreatePPTChart, this passes no xmlProperties. The chart number comes first,
            // followed by the same override arguments.
            object[] paras = { chartNum,securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID, hideFooterText, hideFooterDate, autoLinkSecurity };
            app.Run("UpdateSelectedPPTChart", paras);
        }

        public static string GetUniqueId(Microsoft.Office.Interop.PowerPoint.Application app)
        {
            object[] paras = { };
            string uniqueId = app.Run("GetUniqueId", paras);
            return uniqueId;
        }

        /// <summary>
        /// Checks the result of a macro call and, throws an exception if it indicated an error occured.
        /// </summary>
        private static void Check(object result)
        {
            // A macro result of zero means success. Any other value is converted to an int and
            // thrown as a VbeException carrying that error code. A result that cannot be converted
            // makes Convert.ToInt32 throw instead.
            int code = System.Convert.ToInt32(result);
            if (code != 0)
            {
                throw (new VbeException(code));
            }
        }
    }
}
