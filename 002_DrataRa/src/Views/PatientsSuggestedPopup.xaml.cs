/*
 * Code-behind for a patient popup whose list handler sets IsSelectable to a (false, false) pair on
 * newly selected patients and resets it to null on deselected ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Views
{
    public partial class PatientsSuggestedPopup : DesertUserControl
    {
        public PatientsSuggestedPopup()
        {
            InitializeComponent();
        }

        private void PatientsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only items changed by this event are updated; patients that stay selected keep their
            // current IsSelectable value.
            var addedList = new List<object>(e.AddedItems as IList<object>).Select(x => x as PatientListElementViewModel).ToList();
            var removedList = new List<object>(e.RemovedItems as IList<object>).Select(x => x as PatientListElementViewModel).ToList();

            addedList.ForEach(x => x.IsSelectable = new Tuple<bool, bool>(false, false));
            removedList.ForEach(x => x.IsSelectable = null);
        }
    }
}
