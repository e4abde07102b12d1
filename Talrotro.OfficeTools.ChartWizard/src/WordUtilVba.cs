/*
 * Forwards calls from .NET to VBA macros in a running Word instance, with each wrapper naming one
 * macro and passing its arguments positionally through Application.Run. Wrappers that expect text
 * cast the object result to string, so a non-string result throws InvalidCastException while a
 * null result comes back as null. The caller supplies the Application on every call, and no state
 * is kept between calls; only the bookmark lookup checks that Application for null.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ms = Microsoft.Office.Interop.Word;

namespace Talrotro.OfficeTools.ChartWizard
{
    public static class WordUtilVba
    {
        static readonly Missing m_missing = Missing.Value;

        /// <summary>
        /// Carries a nonzero macro status as the COM error code under a fixed message, so callers
        /// can catch it like any other COMException.
        /// </summary>
        public class VbeException : COMException
        {
            public VbeException(int errorCode)
                : base("VBE error", errorCode)
            { }
        }

        /// <summary>
        /// Reads the macro result as a numeric status where zero passes and any other value raises
        /// VbeException with that code; Convert.ToInt32 maps null to zero and throws on text that
        /// is not a number.
        /// </summary>
        static void Check(object result)
        {
            int code = Convert.ToInt32(result);
            if (code != 0)
            {
                throw new VbeException(code);
            }
        }

        public static string FullName(ms.Application app)
        {
            // Run is given no arguments because the macro takes no parameters.
            return (string)app.Run("BBFullName");
        }

        public static string Path(ms.Application app)
        {
            return (string)app.Run("BBPath");
        }

        public static void OpenPresentation(ms.Application app, string path)
        {
            app.Run("BBOpenPresentation", path);
        }

        public static void SetCustomProperty(ms.Application app, string propertyName, string propertyValue)
        {
            // The name and value are sent in that order, so the macro's first parameter must be
            // the name and its second the value.
            app.Run("SetCustomProperty", propertyName, propertyValue);
        }

        public static void DeleteCustomProperty(ms.Application app, string propertyName)
        {
            app.Run("DeleteCustomProperty", propertyName);
        }

        public static string GetCustomPropertyValue(ms.Application app, string propertyName)
        {
            return (string)app.Run("GetCustomPropertyValue", propertyName);
        }
        
        /// <summary>
        /// creates a new Word chart
        /// </summary>
        /// <param name="app">the Word COM object</param>
        /// <param name="chartName">name of the chart</param>
        /// <param name="xmlProperties">XML with formula, theme, dates, and secID</param>
        /// <param name="securityOverride">chart's securityOverride property value</param>
        /// <param name="themeOverrideOwnersUUID">chart's ownersUUID property value</param>
        /// <param name="themeOverrideThemeID">chart's themeID property value</param>
        /// <param name="hideFooterText">chart's hideFooterText property value</param>
        /// <param name="hideFooterDate">chart's hideFooterDate property value</param>
        /// <param name="autoLinkSecurity">chart's autoLinkSecurity property value</param>
        public static void CreateWordChart(ms.Application app, 
                                string chartName,
                                string xmlProperties,
                                string securityOverride,
                                string themeOverrideOwnersUUID = "",
                                string themeOverrideThemeID = "",
                                string hideFooterText = "",
                                string hideFooterDate = "",
                                string autoLinkSecurity = "")
        {
            // Run passes arguments by position, so this order must match the macro's parameter
            // list; omitted optional values are still sent as empty strings, so the macro always
            // receives all eight arguments.
            app.Run("CreateWordChart", chartName,
                xmlProperties,
                securityOverride,
                themeOverrideOwnersUUID,
                themeOverrideThemeID,
                hideFooterText,
                hideFooterDate,
                autoLinkSecurity);
        }

        public static void UpdateSelectedWordChart(ms.Application app,
                                                string chartNum,
                                                string securityOverride,
                                                string themeOverrideOwnersUUID = "",
                                                string themeOverrideThemeID = "",
                                                string hideFooterText = "",
                                                string hideFooterDate = "",
                                                string autoLinkSecurity = "")
        {
            // This follows the same positional contract as CreateWordChart but sends seven
            // arguments, with no XML properties, and identifies the chart by chartNum passed as
            // text.
            app.Run("UpdateSelectedWordChart", chartNum,
                securityOverride,
                themeOverrideOwnersUUID,
                themeOverrideThemeID,
                hideFooterText,
                hideFooterDate,
                autoLinkSecurity);
        }
        
        /// <summary>
        /// returns the value produced by the GetUniqueId macro
        /// </summary>
        public static string GetUniqueId(ms.Application app)
        {
            return (string)app.Run("GetUniqueId");
        }

        public static string GetTalrotroBookmarks(ms.Application app)
        {
            // Without an Application there is no macro to run, so null is returned instead of
            // calling Run, and callers must handle that null.
            if (app != null)
            {
                return (string)app.Run("GetTalrotroBookmarks");
            }

            return null;
        }
    }
}
