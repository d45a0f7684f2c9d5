using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DrataRa.Common.ViewModels.PlotHelpers;
using DrataRa.Properties;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for OxiAddOxygen.xaml
    /// </summary>
    public partial class OxiAddOxygen : Window
    {
        public EventHandler<AddOxygenStepResult> OnSave { get; set; }

        public OxiAddOxygen()
        {
            InitializeComponent();
            Loaded += (a, b) =>
            {
                BolusText.Text = AppResources2.Bolus;
                PulseDoseOption.IsSelected = true;
                ContinuosFlowOption.IsSelected = false;
                SetPulseDoseList();
                CancelButton.ButtonText = CancelButton.ButtonText.ToUpper();
            };
        }

        /// <summary>
        /// Sets up the pulse dose selections
        /// </summary>
        private void SetPulseDoseList()
        {
            BolusValue.ItemsSource = null;
            BolusValue.ItemsSource = new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9" };
            BolusValue.SelectedIndex = 0;
            BolusValue.SelectedItem = "1";
        }

        /// <summary>
        /// Sets up the continuous flow selections
        /// </summary>
        private void SetContinuosList()
        {
            BolusValue.ItemsSource = null;
            double cnt = 0.5;
            var continuousValues = new List<string>();
            while (cnt <= 15) { continuousValues.Add(cnt.ToString("F1")); cnt += 0.5; }
            BolusValue.ItemsSource = continuousValues.ToArray();
            BolusValue.SelectedItem = 0.5.ToString("F1");
        }

        /// <summary>
        /// Event to change to Continuous Option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContinuosFlowOption_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(BolusPanel, 1);
            BolusText.Text = "L/min";
            PulseDoseOption.IsSelected = false;
            ContinuosFlowOption.IsSelected = true;
            SetContinuosList();
        }

        /// <summary>
        /// Event to change to Pulse Dose Mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PulseDoseOption_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid.SetRow(BolusPanel, 2);
            BolusText.Text = AppResources2.Bolus;
            PulseDoseOption.IsSelected = true;
            ContinuosFlowOption.IsSelected = false;
            SetPulseDoseList();
        }

        /// <summary>
        /// Event to save the selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var mode = PulseDoseOption.IsSelected ? OxygenPhaseType.Pulse : OxygenPhaseType.Continuos;
            if (float.TryParse(BolusValue.SelectedItem?.ToString(), out float bolus))
            {
                OnSave?.Invoke(this, new AddOxygenStepResult(mode, bolus));
            }
            Close();
        }

        /// <summary>
        /// Event to close without saving selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DesertImagelessButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
