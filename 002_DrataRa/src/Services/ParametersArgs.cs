/*
 * Event data for the customizable parameter list: the select-all checkbox value, a moved item with
 * its direction, a column type, and a dropped item with its start index.
 */
using System;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Services
{
    public class ParametersArgs : EventArgs
    {
        /// <summary>
        /// Nullable, so a handler can receive a third state besides checked and unchecked.
        /// </summary>
        public bool? CkbSelectAllValue { get; set; }

        public CustomizableParameterViewModel MovedItem { get; set; }

        public MoveTo MoveParameter { get; set; }

        public ColumnType SpiroColumnType { get; set; }
    }

    public class ListItemDropArgs : EventArgs
    {
        public int StartIndex { get; set; }

        public CustomizableParameterViewModel ListItemViewModel { get; set; }
    }
}
