/*
 * Shows a modal save-file dialog from any calling thread. It runs the dialog on a new STA thread
 * with its own message loop and blocks the caller until a path or null comes back. An invisible
 * owner form hosts that loop, posts the dialog once it has loaded, passes the result to a
 * TaskCompletionSource and closes itself to end the loop.
 */
using SeltaVel;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DrataRa.Helper.Dialog
{
    public static class DialogHelpers
    {
        /// <summary>
        /// Shows a save file dialog on a dedicated STA thread
        /// </summary>
        /// <param name="title"></param>
        /// <param name="initialDirectory"></param>
        /// <param name="defaultFileName"></param>
        /// <param name="filter"></param>
        /// <returns>Selected file name, or null if cancelled</returns>
        public static string? ShowSaveFileDialogOnStaThread(string title, string initialDirectory, string defaultFileName, string filter = "VALNEVIA DB (*.mirdb)|*.mirdb")
        {
            // Continuations run asynchronously, so setting the result does not run the waiting
            // code inline on the dialog thread.
            var tcs = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);

            var thread = new Thread(() =>
            {
                try
                {
                    using var owner = new Form()
                    {
                        ShowInTaskbar = false,
                        TopMost = true,
                        StartPosition = FormStartPosition.CenterScreen,
                        Opacity = 0,
                        Width = 0,
                        Height = 0,
                    };

                    owner.Load += (_, __) =>
                    {
                        // BeginInvoke defers the dialog until Load has returned and the message
                        // loop is pumping, so the owner is fully created before it becomes a
                        // parent.
                        owner.BeginInvoke(new Action(() =>
                        {
                            using var dialog = new SaveFileDialog
                            {
                                Title = title,
                                InitialDirectory = initialDirectory,
                                FileName = defaultFileName,
                                Filter = filter,
                            };

                            var dr = dialog.ShowDialog(owner);
                            // A cancelled dialog gives null. TrySetResult does not throw if the
                            // task has already completed.
                            tcs.TrySetResult(dr == DialogResult.OK ? dialog.FileName : null);

                            owner.Close();
                        }));
                    };

                    // Blocks this thread until owner.Close ends the message loop.
                    Application.Run(owner);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });

            // WinForms common dialogs need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // As a background thread it cannot keep the process alive if the application exits
            // while the dialog is open.
            thread.IsBackground = true;
            thread.Start();
            try
            {
                // GetAwaiter().GetResult() blocks and rethrows the thread's exception unwrapped.
                // It is logged and null is returned, so a failure looks the same as a cancel to
                // the caller.
                return tcs.Task.GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                ValneviaLogger.WriteErrorLog(ex);
            }
            return null;
        }
    }
}
