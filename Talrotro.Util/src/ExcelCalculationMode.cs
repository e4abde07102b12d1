using Talrotro.Util.Excel;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util
{
    /// <summary>
    /// Saves the application's calculation mode, changes it, and puts it back later, retrying each
    /// call to the application as set in the constructor.
    /// </summary>
    public class ExcelCalculationMode
    {
        #region Fields and Constructors

        private XlCalculation defaultMode;
        private readonly int retryCount;
        private readonly int retryInterval;

        /// <summary>
        /// Uses a retry interval of zero.
        /// </summary>
        public ExcelCalculationMode(int retryCount) : this(retryCount, 0)
        {
        }

        public ExcelCalculationMode(int retryCount, int retryInterval)
        {
            this.retryCount = retryCount;
            this.retryInterval = retryInterval;
        }
        #endregion


        #region Saving Default Mode

        /// <summary>
        /// Save the Default Calculation Mode of the Application
        /// </summary>
        /// <param name="defaultMode"></param>
        public void SaveDefaultMode(XlCalculation defaultMode)
        {
            this.defaultMode = defaultMode;
        }

        /// <summary>
        /// Automaticcaly save the Default Calculation Mode by getting it form the Application
        /// </summary>
        public void SaveDefaultMode(Application app)
        {
            var command = new CommandVBA(() => defaultMode = ExcelUtilVba.GetCurrentCalc(app));
            command.ExecuteCommandRepeat(retryCount, retryInterval);
        }
        #endregion

        #region Set Excel into New Mode

        /// <summary>
        /// Set Application Calculation Mode into the specified mode
        /// </summary>
        public void SetNewMode(Application app, XlCalculation mode)
        {
            var command = new CommandVBA(() => ExcelUtilVba.SetCurrentCalc(app, mode));
            command.ExecuteCommandRepeat(retryCount, retryInterval);
        }
        #endregion

        #region Set Excel back to Default

        /// <summary>
        /// Set Application Calculation Mode back to whatever was saved before
        /// </summary>
        public void RestoreDefault(Application app)
        {
            // default(XlCalculation) is 0, which is not a valid calculation mode, so this means
            // nothing was saved; in that case restoring does nothing.
            if (defaultMode != default(XlCalculation))
            {
                // The setting is written only if it differs from the current mode.
                var command = new CommandVBA(() => ExcelUtilVba.SetCurrentCalcIfDifferent(app, defaultMode));
                command.ExecuteCommandRepeat(retryCount, retryInterval);
            }
        }
        #endregion

    }
}
