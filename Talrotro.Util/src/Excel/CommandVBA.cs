/*
 * Wraps a parameterless delegate as an ICommand and can run it through CommandRepeat, giving
 * CommandRepeat a predicate that accepts only COM exceptions carrying one of five ExcelUtil error
 * codes.
 */
using Talrotro.Util.Threading;
using System;
using System.Runtime.InteropServices;

namespace Talrotro.Util.Excel
{
    public class CommandVBA : ICommand {
        private readonly Action _action;

        public delegate void Action();

        public CommandVBA(Action action) { _action = action; }

        public void Execute() { _action(); }

        /// <summary>
        /// Same as the two-argument overload, with a retry interval of zero.
        /// </summary>
        public void ExecuteCommandRepeat(int repeatCount) {
            ExecuteCommandRepeat(repeatCount, 0);
        }

        public void ExecuteCommandRepeat(int repeatCount, int retryInterval) {
            CommandRepeat command = new CommandRepeat(this, repeatCount, RetryAfterException, retryInterval);
            command.Execute();
        }

        /// <summary>
        /// Adds throwAfterRetry and passes it to CommandRepeat; the other overloads leave that
        /// choice to CommandRepeat's own constructor.
        /// </summary>
        public void ExecuteCommandRepeat(int repeatCount, int retryInterval, bool throwAfterRetry) {
            CommandRepeat command = new CommandRepeat(this, repeatCount, RetryAfterException, throwAfterRetry, retryInterval);
            command.Execute();
        }

        /// <summary>
        /// The test is on ErrorCode alone; any other exception type, and null, gives false.
        /// </summary>
        public static bool RetryAfterException(Exception ex) {
            if (ex is COMException comException) {
                if (comException.ErrorCode == ExcelUtil.EXCEL_INTERRUPTED ||
                    comException.ErrorCode == ExcelUtil.EXCEL_IN_EDITTING_MODE ||
                    comException.ErrorCode == ExcelUtil.EXCEL_MSG_RETRY ||
                    comException.ErrorCode == ExcelUtil.EXCEL_MK_E_UNAVAILABLE ||
                    comException.ErrorCode == ExcelUtil.EXCEL_APP_DEFINED_ERROR) {
                    return true;
                }
            }

            return false;
        }
    }
}
