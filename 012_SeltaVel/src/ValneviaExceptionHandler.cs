/*
 * Routes handled exceptions first to subscribers of a shared static event, then to
 * ValneviaLogger's error log, so listeners react before logging. Handlers are added or removed
 * through SubscribeToExceptionEventHandler.
 */
using System;

namespace SeltaVel
{
    public static class ValneviaExceptionHandler
    {
        private static event EventHandler<Exception> ExceptionEventHandler;

        public static void ManageException(Exception exception,
            bool shouldNotifyUser,
            bool shouldLog = true,
            string messageToShow = null,
            string title = null,
            bool shouldNotifyEventHandler = true)
        {
            // Notify eventHandler first so that the UI can disable or enable the controls
            if (shouldNotifyEventHandler)
            {
                // The sender is null because the class is static; with no subscribers, the
                // null-conditional call does nothing.
                ExceptionEventHandler?.Invoke(null, exception);
            }

            if (shouldLog)
            {
                // Throws ArgumentException if ValneviaLogger.ErrorLogFilePath is unset, after
                // subscribers were already notified.
                ValneviaLogger.WriteErrorLog(exception);
            }
        }

        public static void SubscribeToExceptionEventHandler(EventHandler<Exception> eventHandler, bool isSubscribing)
        {
            if (isSubscribing)
            {
                ExceptionEventHandler += eventHandler;
            }
            else
            {
                ExceptionEventHandler -= eventHandler;
            }
        }
    }
}
