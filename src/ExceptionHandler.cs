namespace Platform
{
    using System;
    using System.IO;

    using System.Threading;

    /// <summary>
    /// Provides exception handling and additional error handling events.
    /// </summary>
    public static class ExceptionHandler
    {
        #region Events

        /// <summary>
        /// Raised when an <see cref="System.Exception"/> is caught.
        /// </summary>
        public static event ErrorEventHandler Exception;

        /// <summary>
        /// Raised when an <see cref="System.Exception"/> is ignored.
        /// </summary>
        public static event ErrorEventHandler Ignored;

        #endregion
        #region Methods

        #region Exceptions

        /// <summary>
        /// Raises Exception with the caught error. With no subscribers the exception is dropped and
        /// leaves no trace.
        /// </summary>
        public static void Catch(
            object source,
            Exception exception)
        {
            // The null-conditional reads the delegate once, so a handler removed concurrently
            // cannot cause a null dereference.
            Exception?.Invoke(source, new ErrorEventArgs(exception));
        }

        /// <summary>
        /// Catches the <paramref name="action"/> to be executed.
        /// </summary>
        /// <param name="source">The source of the action.</param>
        /// <param name="action">The action that may throw an exception.</param>
        /// <returns><see langword="true"/> if the <paramref name="action"/> was successfully executed; otherwise, <see langword="false"/>.</returns>
        public static Boolean LockAndCatch(
            Object source,
            Action action)
        {
            // Source must be non-null because lock throws on null. Exception handlers run while
            // this lock is held.
            lock (source)
            {
                try
                {
                    action.Invoke();

                    return true;
                }
                catch (Exception ex)
                {
                    // If a handler throws, that exception propagates out of this method and false
                    // is not returned.
                    Catch(source, ex);

                    return false;
                }
            }
        }

        /// <summary>
        /// Catches the <paramref name="action"/> to be executed.
        /// </summary>
        /// <param name="source">The source of the action.</param>
        /// <param name="action">The action that may throw an exception.</param>
        /// <returns><see langword="true"/> if the <paramref name="action"/> was successfully executed; otherwise, <see langword="false"/>.</returns>
        public static Boolean Catch(
            Object source,
            Action action)
        {
            try
            {
                action.Invoke();

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions thrown by handlers are not caught here and reach the caller.
                Catch(source, ex);

                return false;
            }
        }

        #endregion

        #region Ignore

        /// <summary>
        /// Ignores an <see cref="System.Exception"/> raised by its <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The source of the exception.</param>
        /// <param name="ex">The exception to ignore.</param>
        public static void Ignore(
            Object source,
            Exception ex)
        {
            // Without Ignored subscribers the exception vanishes. Exceptions thrown by handlers
            // reach the caller.
            Ignored?.Invoke(source, new ErrorEventArgs(ex));
        }

        /// <summary>
        /// Ignores any <see cref="System.Exception"/> raised by the <paramref name="action"/>.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="action">The action that may throw an exception.</param>
        public static void Ignore(
            Object source,
            Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                Ignore(source, ex);
            }
        }

        #endregion

        #region Retry

        /// <summary>
        /// Ignores errors raised by a <paramref name="func"/> by retrying it.
        /// </summary>
        /// <param name="count">The number of retries.</param>
        /// <param name="sleep">The sleep time between retries.</param>
        /// <param name="func">The function to ignore errors from.</param>
        /// <returns>The result of the <paramref name="func"/>.</returns>
        public static T Retry<T>(
            Int32 count,
            Int32 sleep,
            Func<T> func)
        {
            // loop until function completes
            while (true)
            {
                // Count is total attempts, not extra retries: count 3 means up to three calls and
                // two sleeps. The last failure is rethrown with its original stack. A count of
                // zero or less keeps retrying, since the decrement reaches zero only after
                // wrapping around.
                try
                {
                    // call the function
                    return func();
                }
                // catch all exceptions
                catch (Exception)
                {
                    // decrement count as on its way to failure
                    if (--count == 0)
                    {
                        // re-throw the exception
                        throw;
                    }

                    else if (sleep > 0)
                    {
                        // pause the thread before retrying the function
                        Thread.Sleep(sleep);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores errors raised by an <paramref name="action"/> by retrying it.
        /// </summary>
        /// <param name="count">The number of retries.</param>
        /// <param name="sleep">The sleep time between retries.</param>
        /// <param name="action">The action to ignore errors from.</param>
        public static void Retry(
            Int32 count, Int32 sleep,
            Action action)
        {
            // loop until action completes
            while (true)
            {
                // Same attempt rules as the generic overload. A sleep of zero or less retries
                // immediately, with no pause.
                try
                {
                    // call the action
                    action();

                    // return success
                    return;
                }
                // catch all exceptions
                catch (Exception)
                {
                    // decrement count as on its way to failure
                    if (--count == 0)
                    {
                        // re-throw the exception
                        throw;
                    }

                    else if (sleep > 0)
                    {
                        // pause the thread before retrying the action
                        Thread.Sleep(sleep);
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
