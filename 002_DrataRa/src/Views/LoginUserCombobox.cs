/*
 * ComboBox subclass whose constructor only loads its partial-class XAML markup.
 */
using System.Windows.Controls;
using DrataRa.Enums;

namespace DrataRa.Views;

public partial class LoginUserCombobox : ComboBox
{
    public LoginUserCombobox()
    {
        InitializeComponent();
    }
}
