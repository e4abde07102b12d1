using Talrotro.Util.Excel;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util
{
    /// <summary>
    /// Saves the application's EnableEvents setting, changes it, and puts it back later. Each call
    /// to the application is retried retryCount times, waiting retryInterval between tries.
    /// </summary>
    public class ExcelEnableEvents
    {
        #region Fields and Constructors

        private bool defaultMode;
        private readonly int retryCount;
        private readonly int retryInterval;

        /// <summary>
        /// Uses a retry interval of zero.
        /// </summary>
        public ExcelEnableEvents(int retryCount) : this(retryCount, 0)
        {
        }

        public ExcelEnableEvents(int retryCount, int retryInterval)
        {
            this.retryCount = retryCount;
            this.retryInterval = retryInterval;
        }
        #endregion
 
        #region Saving Default Mode
 
        /// <summary>
        /// Save the Default EnableEvents Mode of the Application
        /// </summary>
        /// <param name="defaultMode"></param>
        public void SaveDefaultMode(bool defaultMode)
        {
            this.defaultMode = defaultMode;
        }
 
        /// <summary>
        /// Automaticcaly save the Default EnableEvents Mode by getting it form the Application
        /// </summary>
        public void SaveDefaultMode(Application app)
        {
            var command = new CommandVBA(() => defaultMode = ExcelUtilVba.GetEnableEvents(app));
            command.ExecuteCommandRepeat(retryCount, retryInterval);
        }
        #endregion
 
        #region Set Excel into New Mode
 
        /// <summary>
        /// Set Application EnableEvents into the specified mode
        /// </summary>
        public void SetNewMode(Application app, bool mode)
        {
            var command = new CommandVBA(() => ExcelUtilVba.SetEnableEvents(app, mode));
            command.ExecuteCommandRepeat(retryCount, retryInterval);
        }
        #endregion
        #region Set Excel back to Default
 
        /// <summary>
        /// Set Application EnableEvents back to whatever was saved before
        /// </summary>
        public void RestoreDefault(Application app)
        {
            var command = new CommandVBA(() => ExcelUtilVba.SetEnableEvents(app, defaultMode));
            command.ExecuteCommandRepeat(retryCount, retryInterval);
        }
        #endregion
    }
}
