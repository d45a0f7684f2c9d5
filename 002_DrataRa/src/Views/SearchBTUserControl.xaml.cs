/*
 * Shows progress during a Bluetooth search, adding one step to the progress bar each second. When
 * the bar reaches its maximum, the timer stops and the view model's StopBTSearchingCommand runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SearchBTUserControl.xaml
    /// </summary>
    public partial class SearchBTUserControl : DesertUserControl
    {
        DispatcherTimer timer;
        public SearchBTUserControl()
        {
            this.InitializeComponent();

            this.progressBar.Value = 0;
            timer = new DispatcherTimer();
            // One-second ticks, so with a maximum of 30 the search ends after about 30 seconds.
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += (a, b) =>
            {
                this.progressBar.Value += 1;

                // Exact equality works because the value rises in whole steps of 1 from 0.
                if (this.progressBar.Value == this.progressBar.Maximum)
                {
                    timer.Stop();
                    (DataContext as DrataRa.ViewModels.DeviceViewModel).StopBTSearchingCommand.Execute(null);
                }
            };

            Loaded += (a, b) => timer.Start();
            // Stopping on unload halts the ticks while the control is off screen; Value is not
            // reset.
            Unloaded += (a, b) => timer.Stop();
        }
    }
}
