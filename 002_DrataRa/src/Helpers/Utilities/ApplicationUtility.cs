/*
 * Restarts or shuts down the WPF application, first awaiting
 * ApplicationNotificationCenter.ApplicationClosingAsync so closing handlers run before Shutdown.
 */
using SeltaVel;
using ValneviaUtilities;
using System.Threading.Tasks;
using System.Windows;
using Forms = System.Windows.Forms;
using Application = System.Windows.Application;

namespace DrataRa.Helpers.Utilities
{
    internal static class ApplicationUtility
    {
        internal static async Task Restart()
        {
            ValneviaLogger.WriteDebugLog("Restart calling...");
            // Before restarting, pending logs are flushed and the app is shut down; then the
            // WinForms Application.Restart starts a new instance.
            ValneviaLogger.StopTasksAndWritePendingLogs();
            await ApplicationNotificationCenter.ApplicationClosingAsync();
            Application.Current.Shutdown();
            Forms.Application.Restart();
        }

        internal static async Task Shutdown()
        {
            await ApplicationNotificationCenter.ApplicationClosingAsync();
            Application.Current.Shutdown();
        }
    }
}
