/*
 * Retries a wrapped command, or any delegate passed to an Execute overload, when it throws. Every
 * failure goes through ProcessException, which asks the exception handler whether to retry and
 * counts attempts against retryLimit. It then sleeps retryInterval milliseconds and signals a
 * retry, or else rethrows or suppresses the exception. Suppressed failures end the call normally:
 * void overloads simply return, and value overloads return default(TResult).
 */
using System;
using System.Threading;
using NLog;

namespace Talrotro.Util.Threading
{
    public class CommandRepeat : ICommand
    {
        /// <summary>
        /// Returns true when the exception should be retried; false stops retrying at once.
        /// </summary>
        public delegate bool ExceptionHandler(Exception ex);

        /// <summary>
        /// These convenience constructors fill in the defaults: retry on every exception, rethrow
        /// after the last attempt, and no pause between attempts.
        /// </summary>
        public CommandRepeat(ICommand underlying, int retryLimit, bool throwAfterRetry) : this(underlying, retryLimit, DefaultExceptionHandler, throwAfterRetry, 0)
        {
        }

        public CommandRepeat(ICommand underlying, int retryLimit) : this(underlying, retryLimit, DefaultExceptionHandler, true, 0)
        {
        }

        public CommandRepeat(ICommand underlying, int retryLimit, ExceptionHandler exceptionHandler) : this(underlying, retryLimit, exceptionHandler, true, 0)
        {
        }

        public CommandRepeat(ICommand underlying, int retryLimit, int retryInterval) : this(underlying, retryLimit, DefaultExceptionHandler, true, retryInterval)
        {
        }

        public CommandRepeat(ICommand underlying, int retryLimit, ExceptionHandler exceptionHandler, int retryInterval) : this(underlying, retryLimit, exceptionHandler, true, retryInterval)
        {
        }

        /// <summary>
        /// throwAfterRetry decides what happens once retries stop: true rethrows, while false logs
        /// and suppresses.
        /// </summary>
        public CommandRepeat(ICommand underlying, int retryLimit, ExceptionHandler exceptionHandler, bool throwAfterRetry, int retryInterval)
        {
            this.underlying = underlying;
            this.retryLimit = retryLimit;
            this.exceptionHandler = exceptionHandler;
            this.throwAfterRetry = throwAfterRetry;
            this.retryInterval = retryInterval;
        }

        /// <summary>
        /// Treats every exception as retryable.
        /// </summary>
        public static bool DefaultExceptionHandler(Exception ex)
        {
            return true;
        }

        /// <summary>
        /// The generic overloads ignore the wrapped command and retry the delegate they receive
        /// with this instance's limit and handler. Each call starts its own count at zero.
        /// </summary>
        public void Execute<T>(Action<T> action, T param)
        {
            int count = 0;
            do
            {
                try
                {
                    action(param);
                    return;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    break;
                }
            }
            while (true);
        }

        public TResult Execute<TResult>(Func<TResult> func)
        {
            int count = 0;
            TResult result;
            do
            {
                try
                {
                    result = func();
                    break;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    // Reached only when throwAfterRetry is false, since otherwise ProcessException
                    // throws. The caller cannot tell a suppressed failure from a real default
                    // result.
                    result = default(TResult);
                    break;
                }
            }
            while (true);
            return result;
        }

        public TResult Execute<T, TResult>(Func<T, TResult> func, T param)
        {
            int count = 0;
            TResult result;
            do
            {
                try
                {
                    result = func(param);
                    break;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    result = default(TResult);
                    break;
                }
            }
            while (true);
            return result;
        }

        public TResult Execute<T1, T2, TResult>(Func<T1, T2, TResult> func, T1 arg1, T2 arg2)
        {
            int count = 0;
            TResult result;
            do
            {
                try
                {
                    result = func(arg1, arg2);
                    break;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    result = default(TResult);
                    break;
                }
            }
            while (true);
            return result;
        }

        public TResult Execute<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T1 arg1, T2 arg2, T3 arg3)
        {
            int count = 0;
            TResult result;
            do
            {
                try
                {
                    result = func(arg1, arg2, arg3);
                    break;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    result = default(TResult);
                    break;
                }
            }
            while (true);
            return result;
        }

        /// <summary>
        /// The ref argument is the caller's variable, so anything a failed attempt writes to it is
        /// still there for the next attempt and after the call.
        /// </summary>
        public TResult Execute<T1, T2, T3, TRef, TResult>(FuncRef<T1, T2, T3, TRef, TResult> func, T1 arg1, T2 arg2, T3 arg3, ref TRef argRef)
        {
            int count = 0;
            TResult result;
            do
            {
                try
                {
                    result = func(arg1, arg2, arg3, ref argRef);
                    break;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    result = default(TResult);
                    break;
                }
            }
            while (true);
            return result;
        }

        public TResult Execute<T1, T2, T3, T4, TRef, TResult>(FuncRef<T1, T2, T3, T4, TRef, TResult> func, T1 arg1, T2 arg2, T3 arg3, T4 arg4, ref TRef argRef)
        {
            int count = 0;
            TResult result;
            do
            {
                try
                {
                    result = func(arg1, arg2, arg3, arg4, ref argRef);
                    break;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    result = default(TResult);
                    break;
                }
            }
            while (true);
            return result;
        }

        /// <summary>
        /// Runs the wrapped command; after a suppressed failure it returns without running the
        /// command again.
        /// </summary>
        public void Execute()
        {
            int count = 0;
            do
            {
                try
                {
                    underlying.Execute();
                    return;
                }
                catch (Exception ex)
                {
                    if (ProcessException(ex, ref count))
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            while (true);
        }

        /// <summary>
        /// Returns true to retry or false to stop quietly, and otherwise throws. With retryLimit 2
        /// and the default handler, the first two failures raise the count to 1 and 2 and are
        /// retried. The third failure finds 2 &lt; 2 false, leaves the count at 3, and is rethrown
        /// or suppressed. A command therefore runs at most retryLimit + 1 times.
        /// </summary>
        private bool ProcessException(Exception ex, ref int retryCount)
        {
            if (exceptionHandler(ex))
            {
                // This is a post-increment: the comparison uses the count before this failure, and
                // the count rises even when the limit is reached. That is why the final log
                // reports retryLimit + 1.
                if (retryCount++ < retryLimit)
                {
                    LOGGER.TraceException(string.Format("Exception caught - retrying.  Retry count: {0}", retryCount), ex);
                    // Thread.Sleep takes milliseconds; an interval of 0 only yields the thread
                    // before retrying.
                    Thread.Sleep(retryInterval);
                    return true;
                }
            }

            if (throwAfterRetry)
            {
                // A count of 0 means the handler refused the first failure, so no retries happened
                // and no extra error line is written.
                if (retryCount > 0)
                {
                    LOGGER.Error("Exception thrown after count: " + retryCount);
                }
                // The caught exception object itself propagates out of whichever Execute overload
                // called this.
                throw ex;
            }

            // With throwAfterRetry false, the exception is logged with its details and swallowed.
            LOGGER.ErrorException("Exception suppressed after count: " + retryCount, ex);
            return false;
        }

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        private readonly ICommand underlying;
        private readonly int retryLimit;
        private readonly int retryInterval;
        private readonly ExceptionHandler exceptionHandler;
        private readonly bool throwAfterRetry;
    }
}
