/*
 * Wraps a running Word instance behind IOfficeComponent, mirroring the Excel component, and adds
 * chart and bookmark calls that pass through to WordUtilVba. Members call RentWordApp first, then
 * work on the active document of _wordApp. Most of them catch failures, log them through
 * ChartWizardLauncher.LOGGER and return false, null or an empty string. The custom-property
 * members go through the static helpers at the end. Those helpers run Word macros by name with
 * Application.Run, so the macros must be available in the instance. Both Check methods leave their
 * reason in _lastError for LastError.
 */
using System;
using System.IO;
using NLog;
using Talrotro.Util;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Talrotro.Util.Excel;

namespace Talrotro.OfficeTools.ChartWizard
{
    public partial class WordComponent : IOfficeComponent
    {
        /// <summary>
        /// Stored by the constructor; the instance it names is looked up only when a member needs
        /// Word.
        /// </summary>
        string _wordCookie;
        string _lastError;
        bool _isDirty;

        public WordComponent(string wordCookie)
        {
            _wordCookie = wordCookie;
        }

        #region IOfficeComponent Members
        /// <summary>
        /// tmpPath and tmpDoc exist because out parameters cannot be captured by the lambda. ret is
        /// overwritten by the return value of RentWordApplicationSafe, which is true only when the
        /// lambda ran without throwing. For a document never saved, Path is empty and Path.Combine
        /// yields just the name, such as "Document1".
        /// </summary>
        public static bool TryGetPathAndDocument(string applicationMoniker, out string path, out string doc)
        {
            var ret = false;

            path = String.Empty;
            doc = String.Empty;

            var tmpPath = String.Empty;
            var tmpDoc = String.Empty;

            ret = RentWordApplicationSafe(applicationMoniker,
                app =>
                {
                    tmpDoc = app.ActiveDocument.Name;
                    tmpPath = Path.Combine(app.ActiveDocument.Path, tmpDoc);
                    ret = true;
                });

            if (ret)
            {
                path = tmpPath;
                doc = tmpDoc;
            }

            return ret;
        }

        #endregion

        #region Standalone Word methods
        /// <summary>
        /// Every optional override defaults to an empty string and is passed on unchanged. A null
        /// _wordApp returns quietly, and failures are only logged, so the caller gets no sign that
        /// no chart was created.
        /// </summary>
        public void CreateWordChart(string chartName, string xmlProperties, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "", string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            try
            {
                RentWordApp();
                if (_wordApp == null) return;

                WordUtilVba.CreateWordChart(_wordApp, chartName, xmlProperties, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID, hideFooterText, hideFooterDate, autoLinkSecurity);
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to create chart in word."), ex);
            }
        }

        /// <summary>
        /// Same null check and logging as CreateWordChart; the caller cannot tell whether the
        /// update happened.
        /// </summary>
        public void UpdateSelectedWordChart(string chartNum, string securityOverride, string themeOverrideOwnersUUID = "", string themeOverrideThemeID = "", string hideFooterText = "", string hideFooterDate = "", string autoLinkSecurity = "")
        {
            try
            {
                RentWordApp();
                if (_wordApp == null) return;

                WordUtilVba.UpdateSelectedWordChart(_wordApp, chartNum, securityOverride, themeOverrideOwnersUUID, themeOverrideThemeID, hideFooterText, hideFooterDate, autoLinkSecurity);
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to update selected chart in word."), ex);
            }
        }

        /// <summary>
        /// Returns an empty string both when _wordApp is null and when the lookup throws.
        /// </summary>
        public string GetUniqueId()
        {
            try
            {
                RentWordApp();
                if (_wordApp == null) return String.Empty;

                return WordUtilVba.GetUniqueId(_wordApp);
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to get unique id for a chart in word."), ex);
                return String.Empty;
            }
        }

        /// <summary>
        /// Unlike GetUniqueId, a null _wordApp or a failure yields null rather than an empty
        /// string, so callers must check for null.
        /// </summary>
        public string GetTalrotroBookmarks()
        {
            try
            {
                RentWordApp();
                if (_wordApp == null) return null;

                return WordUtilVba.GetTalrotroBookmarks(_wordApp);
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(string.Format("Failed to get Talrotro Bookmarks in Word."), ex);
                return null;
            }
        }

        /// <summary>
        /// Obtains Word as RentWordApplication does: by cookie first, then any active Word instance
        /// on a COMException. It then runs the action and turns every exception from the action
        /// into false. An exception from the fallback lookup sits outside that try and reaches the
        /// caller.
        /// </summary>
        private static bool RentWordApplicationSafe(string cookie, Action<Microsoft.Office.Interop.Word.Application> action)
        {
            Microsoft.Office.Interop.Word.Application app;
            try
            {
                app = (Microsoft.Office.Interop.Word.Application)RunningTableUtil.GetObject(cookie);
            }
            catch (COMException)
            {
                app = (Microsoft.Office.Interop.Word.Application)Marshal.GetActiveObject("Word.Application");
            }

            try
            {
                action(app);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// If the cookie lookup fails, the active Word instance is returned, which may differ from
        /// the one the cookie named.
        /// </summary>
        private static Microsoft.Office.Interop.Word.Application RentWordApplication(string cookie)
        {
            try
            {
                return (Microsoft.Office.Interop.Word.Application)RunningTableUtil.GetObject(cookie);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return (Microsoft.Office.Interop.Word.Application)Marshal.GetActiveObject("Word.Application");
            }
        }
        
        /// <summary>
        /// Handlers receive only the document name; the null check avoids throwing when there are
        /// no subscribers.
        /// </summary>
        void _wordApp_DocumentOpen(Microsoft.Office.Interop.Word.Document Doc)
        {
            if (OnComponentOpen != null)
                OnComponentOpen(this, new OnComponentOpenEventArgs(Doc.Name));
        }

        /// <summary>
        /// An empty result means either no active document or one whose Path is empty, and
        /// CheckBeforeSaving treats both as unsaved.
        /// </summary>
        private string GetCurrentFileName()
        {
            string strPath = "";
            if (_wordApp.ActiveDocument != null && _wordApp.ActiveDocument.Path != "")
            {
                strPath = _wordApp.ActiveDocument.FullName;
            }

            return strPath;
        }

        /// <summary>
        /// Raises the same event as _wordApp_DocumentOpen, passing the document name.
        /// </summary>
        void _powerPointApp_PresentationOpen(Microsoft.Office.Interop.Word.Document Doc)
        {
            if (OnComponentOpen != null)
                OnComponentOpen(this, new OnComponentOpenEventArgs(Doc.Name));
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The field is passed by ref so the generic release helper can change it.
        /// </summary>
        public void Dispose()
        {
            if (_wordApp != null)
                ExcelUtil.Release<Microsoft.Office.Interop.Word.Application>(ref _wordApp);
        }
        #endregion

        Microsoft.Office.Interop.Word.Application _wordApp;
        #region IOfficeComponent Members


        public string LastError
        {
            get
            {
                return _lastError;
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Any failure is logged and not rethrown, so the call returns normally whether or not the
        /// document opened.
        /// </summary>
        public void Open(string filePath)
        {
            try
            {
                RentWordApp();
                _wordApp.Documents.Open(filePath);

            }
            catch (COMException ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to open the Word Document {0}", filePath), ex);
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to open the Word Document {0}", filePath), ex);
            }
        }

        /// <summary>
        /// Returns true only when an active document has a path and Saved is true. The never-saved
        /// and changed cases give false with different messages, and only the changed case sets
        /// _isDirty.
        /// </summary>
        public bool CheckBeforeSaving()
        {
            try
            {
                RentWordApp();
                string strPath = GetCurrentFileName();

                if (strPath == String.Empty)
                {
                    _lastError = "Your Word Document is not saved. Please save it before continuing.";
                    return false;
                }

                if (!_wordApp.ActiveDocument.Saved)
                {
                    _lastError = String.Format("Do you want to save the changes you made to {0}", _wordApp.ActiveDocument.Name);
                    _isDirty = true;
                    return false;
                }
            }
            catch (Exception ex)
            {
                _lastError = "Failed to save the active Word Document";
                ChartWizardLauncher.LOGGER.ErrorException(_lastError, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares only with the active document, ignoring case and outer spaces, so an active
        /// "Memo.docx" blocks " memo.DOCX ". A null fileName throws inside the try and gives false
        /// with the validation message.
        /// </summary>
        public bool CheckBeforeOpening(string fileName)
        {
            try
            {
                RentWordApp();
                if (_wordApp.ActiveDocument.Name.ToLower().Trim() == fileName.ToLower().Trim())
                {
                    _lastError =
                        String.Format(
                            "A document with the name '{0}' is already open. You cannot open two documents with the same name, even if the documents are in different folders. To open the selected document, you should close the document that's currently open.", fileName);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _lastError = "Failed to validate Word Document before open";
                ChartWizardLauncher.LOGGER.ErrorException(_lastError, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This neither rents Word nor catches errors, so _wordApp must already be set, for example
        /// by an earlier Check call, and a failed save reaches the caller. Saved is cleared first
        /// so the document counts as changed when Save runs.
        /// </summary>
        public void SaveLocally()
        {
            _wordApp.ActiveDocument.Saved = false;
            _wordApp.ActiveDocument.Save();
        }

        public string ActiveComponentName
        {
            get
            {
                RentWordApp();
                if (_wordApp != null)
                {
                    if (_wordApp.ActiveDocument == null)
                        return String.Empty;
                    return _wordApp.ActiveDocument.Name;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Unlike the Excel version, no separator is added after a bare drive; "C:\Docs" and
        /// "a.docx" give "C:\Docs\a.docx".
        /// </summary>
        public string ActiveComponentPath
        {
            get
            {
                RentWordApp();
                if (_wordApp != null)
                {
                    string strPath = "";
                    // With no active document an empty string is returned.
                    if (_wordApp.ActiveDocument != null)
                    {
                        strPath = _wordApp.ActiveDocument.Path;
                    }
                    else
                    {
                        return String.Empty;
                    }

                    return Path.Combine(strPath, _wordApp.ActiveDocument.Name);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Null or empty names return before Word is rented; the work is done by the static
        /// overload, which runs the DeleteCustomProperty macro.
        /// </summary>
        public void DeleteCustomProperty(String propertyName)
        {
            try
            {
                if (String.IsNullOrEmpty(propertyName))
                {
                    return;
                }
                RentWordApp();
                if (_wordApp != null)
                {
                    DeleteCustomProperty(_wordApp, propertyName);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to delete custom property {0}", propertyName), ex);
            }
        }

        /// <summary>
        /// Only a null value is rejected here, so unlike the Excel component an empty string can be
        /// set.
        /// </summary>
        public void SetCustomProperty(String propertyName, String propertyValue)
        {
            try
            {
                if (String.IsNullOrEmpty(propertyName) || propertyValue == null)
                {
                    return;
                }
                RentWordApp();
                if (_wordApp != null)
                {
                    SetCustomProperty(_wordApp, propertyName, propertyValue);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to set custom property {0} and the value {1}", propertyName, propertyValue), ex);
            }
        }

        /// <summary>
        /// An empty string is returned for an empty name, for a null _wordApp and for any failure,
        /// including a macro result that is not a string.
        /// </summary>
        public String GetCustomPropertyValue(String propertyName)
        {
            try
            {
                if (String.IsNullOrEmpty(propertyName))
                {
                    return String.Empty;
                }
                RentWordApp();
                if (_wordApp != null)
                {
                    return GetCustomPropertyValue(_wordApp, propertyName);
                }
                return String.Empty;
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to get the value of the custom property {0}", propertyName), ex);
                return String.Empty;
            }
        }
        public event OnComponentOpenHandler OnComponentOpen;


        public ApplicationType AppType
        {
            get { return ApplicationType.Word; }
        }
        #endregion

        /// <summary>
        /// A blank document is added only when none are open, so existing documents are left in
        /// place.
        /// </summary>
        public void ActivateNewComponent()
        {
            RentWordApp();
            if (_wordApp.Documents.Count < 1)
            {
                _wordApp.Documents.Add();
            }
        }

        /// <summary>
        /// Returns the active document as an untyped object, which callers must cast to the Word
        /// Document type.
        /// </summary>
        public object ActiveComponent
        {
            get
            {
                RentWordApp();
                return _wordApp.ActiveDocument;
            }
        }

        /// <summary>
        /// Application.Run invokes a macro by name with the given arguments, so a macro named
        /// SetCustomProperty must be loaded in Word or the call throws.
        /// </summary>
        public static void SetCustomProperty(Microsoft.Office.Interop.Word.Application app, string propertyName,
            string propertyValue)
        {
            app.Run("SetCustomProperty", propertyName, propertyValue);
        }

        /// <summary>
        /// Relies on a DeleteCustomProperty macro in the same way as SetCustomProperty.
        /// </summary>
        public static void DeleteCustomProperty(Microsoft.Office.Interop.Word.Application app, string propertyName)
        {
            app.Run("DeleteCustomProperty", propertyName);
        }

        /// <summary>
        /// The macro's return value is cast to string, so a non-string result throws
        /// InvalidCastException.
        /// </summary>
        public static string GetCustomPropertyValue(Microsoft.Office.Interop.Word.Application app, string propertyName)
        {
            return (string)app.Run("GetCustomPropertyValue", propertyName);
        }
    }
}
