/*
 * Remembers which workbook is active in an Excel application and can switch to another workbook or
 * back to the remembered one. Each Excel call runs inside a CommandVBA through
 * ExecuteCommandRepeat, using the stored retry count and interval.
 */
using Talrotro.Util.Excel;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util
{
    public class ExcelActiveWorkbook
    {
        /// <summary>
        /// Stays null until SaveDefaultActiveWorkbook has run, and RestoreDefault does nothing
        /// while it is null.
        /// </summary>
        private string defaultActiveWorkbook;
        private readonly int retryCount;
        private readonly int retryInterval;

        public ExcelActiveWorkbook(int retryCount, int retryInterval)
        {
            this.retryCount = retryCount;
            this.retryInterval = retryInterval;
        }

        public void SaveDefaultActiveWorkbook(Application app)
        {
            new CommandVBA(() =>
            {
                defaultActiveWorkbook = ExcelUtilVba.GetActiveWorkbook(app);
            }).ExecuteCommandRepeat(retryCount, retryInterval);
        }

        public void SetActiveWorkbook(Application app, string book)
        {
            new CommandVBA(() =>
            {
                ExcelUtilVba.SetActiveWorkbook(app, book);
            }).ExecuteCommandRepeat(retryCount, retryInterval);
        }

        public void RestoreDefault(Application app)
        {
            if (defaultActiveWorkbook != null)
            {
                SetActiveWorkbook(app, defaultActiveWorkbook);
            }
        }

    }
}
