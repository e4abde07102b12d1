/*
 * Wraps a running Excel instance behind IOfficeComponent so the chart wizard can open, check, save
 * and tag workbooks. Most public members first call RentExcelApp and then read or act on the
 * active workbook held in _excelApp. Most failures are caught, logged through
 * ChartWizardLauncher.LOGGER and turned into false, an empty string or a message in _lastError.
 * After either Check method returns false, the caller reads the reason through LastError. Dispose
 * hands the shared _excelApp reference to ExcelUtil.Release.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Talrotro.Util;
using System.Runtime.InteropServices;
using Talrotro.Util.Excel;
using System.IO;
using NLog;

namespace Talrotro.OfficeTools.ChartWizard
{
    public partial class ExcelComponent : IOfficeComponent
    {
        /// <summary>
        /// The cookie is only stored here; no Excel instance is looked up until a member needs one.
        /// </summary>
        public ExcelComponent(string excelCookie)
        {
            _excelCookie = excelCookie;
        }

        /// <summary>
        /// Looks the instance up by cookie through RunningTableUtil.GetObject. If that throws a
        /// COMException, it falls back to whatever Excel instance is registered as active, so the
        /// result may not be the one the cookie named. An exception from the fallback reaches the
        /// caller.
        /// </summary>
        private Application RentExcelApplication(string cookie)
        {
            try
            {
                return (Application)RunningTableUtil.GetObject(cookie);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return (Application)Marshal.GetActiveObject("Excel.Application");
            }
        }

        /// <summary>
        /// An empty result means ExcelUtilVba.Path reported no folder, which CheckBeforeSaving
        /// reads as a workbook never saved to disk.
        /// </summary>
        private string GetCurrentFileName()
        {
            string strPath = "";
            if (ExcelUtilVba.Path(_excelApp) != "")
            {
                strPath = ExcelUtilVba.FullName(_excelApp);
            }

            return strPath;
        }

        /// <summary>
        /// The null check keeps the event from throwing when nobody has subscribed; handlers get
        /// only the workbook name.
        /// </summary>
        void _excelApp_WorkbookOpen(Workbook Wb)
        {
            if (OnComponentOpen != null)
                OnComponentOpen(this, new OnComponentOpenEventArgs(Wb.Name));
        }

        /// <summary>
        /// Results are collected in tmpPath and tmpDoc because out parameters cannot be captured by
        /// the lambda. path and doc stay empty unless the callback runs to its end and sets ret.
        /// </summary>
        public static bool TryGetPathAndDocument(string applicationMoniker, out string path, out string doc)
        {
            var ret = false;

            path = String.Empty;
            doc = String.Empty;

            var tmpPath = String.Empty;
            var tmpDoc = String.Empty;

            RunningTableUtil.RentExcelInstance(applicationMoniker,
                a =>
                {
                    tmpDoc = a.ActiveWorkbook.Name;
                    tmpPath = ExcelUtilVba.Path(a);

                    // A bare drive such as "C:" would combine with "Book1.xlsx" into the
                    // drive-relative "C:Book1.xlsx", so a separator is appended first to give
                    // "C:\Book1.xlsx".
                    if (tmpPath.Length > 0 && tmpPath[tmpPath.Length - 1] == ':')
                    {
                        tmpPath += Path.DirectorySeparatorChar;
                    }

                    tmpPath = Path.Combine(tmpPath, tmpDoc);

                    ret = true;
                });

            if (ret)
            {
                path = tmpPath;
                doc = tmpDoc;
            }

            return ret;
        }

        #region IOfficeComponent Members
        string _excelCookie;
        string _lastError;
        bool _isDirty;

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
        /// Failures of any kind are logged and not rethrown, so the method returns normally whether
        /// or not the workbook opened.
        /// </summary>
        public void Open(string filePath)
        {
            try
            {
                RentExcelApp();
                ExcelUtilVba.OpenWorkbook(_excelApp, filePath);

            }
            catch (COMException ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to open the Workbook {0}", filePath), ex);
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to open the Workbook {0}", filePath), ex);
            }
        }

        /// <summary>
        /// Returns true only when the active workbook has a folder path and Saved is true. A
        /// never-saved workbook and one with pending changes each give false with their own
        /// message, and only the second sets _isDirty. Any exception also gives false.
        /// </summary>
        public bool CheckBeforeSaving()
        {
            try
            {
                RentExcelApp();
                string strPath = GetCurrentFileName();

                if (strPath == String.Empty)
                {
                    _lastError = "Your workbook is not saved. Please save it before continuing.";
                    return false;
                }
           
                if (!_excelApp.ActiveWorkbook.Saved)
                {
                    _lastError = String.Format("Do you want to save the changes you made to {0}", _excelApp.ActiveWorkbook.Name);
                    _isDirty = !_excelApp.ActiveWorkbook.Saved;
                    return false;
                }
            }
            catch (Exception ex)
            {
                _lastError = "Failed to save the active workbook";
                ChartWizardLauncher.LOGGER.ErrorException(_lastError, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The name match ignores case and surrounding spaces, so an active "Report.xlsx" blocks "
        /// report.XLSX ". Only the active workbook is compared. A null fileName throws inside the
        /// try and gives false with the validation message.
        /// </summary>
        public bool CheckBeforeOpening(string fileName)
        {
            try
            {
                RentExcelApp();
                if (_excelApp.ActiveWorkbook.Name.ToLower().Trim() == fileName.ToLower().Trim())
                {
                    _lastError =
                        String.Format(
                            "A document with the name '{0}' is already open. You cannot open two documents with the same name, even if the documents are in different folders. To open the selected document, you should close the document that's currently open.", fileName);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _lastError = "Failed to validate workbook before open";
                ChartWizardLauncher.LOGGER.ErrorException(_lastError, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This calls neither RentExcelApp nor any catch, so _excelApp must already be set and
        /// errors reach the caller. Saved is cleared first so the workbook counts as changed when
        /// Save runs.
        /// </summary>
        public void SaveLocally()
        {
            _excelApp.ActiveWorkbook.Saved = false;
            _excelApp.ActiveWorkbook.Save();
        }

        public string ActiveComponentName
        {
            get
            {
                RentExcelApp();
                if (_excelApp != null)
                {
                    if (_excelApp.ActiveWorkbook == null)
                        return String.Empty;
                    return _excelApp.ActiveWorkbook.Name;
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// When ExcelUtilVba.Path returns an empty string, Path.Combine yields just the workbook
        /// name.
        /// </summary>
        public string ActiveComponentPath
        {
            get
            {
                RentExcelApp();
                if (_excelApp != null)
                {
                    if (_excelApp.ActiveWorkbook == null)
                        return String.Empty;
                    var strPath = ExcelUtilVba.Path(_excelApp);

                    if (strPath.Length > 0 && strPath[strPath.Length - 1] == ':')
                    {
                        strPath += Path.DirectorySeparatorChar;
                    }

                    
                    return Path.Combine(strPath, _excelApp.ActiveWorkbook.Name);
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Null or empty names return before Excel is rented; errors are logged and swallowed.
        /// </summary>
        public void DeleteCustomProperty(String propertyName)
        {
            try
            {
                if (String.IsNullOrEmpty(propertyName))
                {
                    return;
                }
                RentExcelApp();
                if (_excelApp != null)
                {
                    ExcelUtilVba.DeleteCustomProperty(_excelApp, propertyName);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to delete custom property {0}", propertyName), ex);
            }
        }

        /// <summary>
        /// Unlike the Word version, an empty value is ignored too, so a property cannot be set to
        /// an empty string through this method.
        /// </summary>
        public void SetCustomProperty(String propertyName, String propertyValue)
        {
            try
            {
                if (String.IsNullOrEmpty(propertyName) || String.IsNullOrEmpty(propertyValue))
                {
                    return;
                }
                RentExcelApp();
                if (_excelApp != null)
                {
                    ExcelUtilVba.SetCustomProperty(_excelApp, propertyName, propertyValue);
                }
            }
            catch (Exception ex)
            {
                ChartWizardLauncher.LOGGER.ErrorException(String.Format("Failed to set custom property {0} and the value {1}", propertyName, propertyValue), ex);
            }
        }

        /// <summary>
        /// An empty string comes back for an empty name, for a null _excelApp and for any failure
        /// alike.
        /// </summary>
        public String GetCustomPropertyValue(String propertyName)
        {
            try
            {
                if (String.IsNullOrEmpty(propertyName))
                {
                    return String.Empty;
                }
                RentExcelApp();
                if (_excelApp != null)
                {
                    return ExcelUtilVba.GetCustomPropertyValue(_excelApp, propertyName);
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
            get { return ApplicationType.Excel; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The field is passed by ref so the release helper can change it.
        /// </summary>
        public void Dispose()
        {
            if (_excelApp != null)
                ExcelUtil.Release(ref _excelApp);
        }
        #endregion

        Microsoft.Office.Interop.Excel.Application _excelApp;

        /// <summary>
        /// A blank workbook is added only when none are open; Type.Missing leaves the template
        /// argument at its default.
        /// </summary>
        public void ActivateNewComponent()
        {
            RentExcelApp();
            if (_excelApp.Workbooks.Count < 1)
            {
                _excelApp.Workbooks.Add(System.Type.Missing);
            }
        }

        public object ActiveComponent
        {
            get
            {
                RentExcelApp();
                return _excelApp.ActiveWorkbook;               
            }
        }
    }
}
