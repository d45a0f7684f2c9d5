/*
 * ComboBox subclass whose constructor only loads its partial-class XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;

namespace DrataRa.Views;

public partial class NewPatientComboBox : ComboBox
{
    public NewPatientComboBox()
    {
        InitializeComponent();
    }
}
