/*
 * Code-behind for a list item control whose constructor only loads the XAML layout, with no
 * further logic.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using DrataRa.Models;
using DrataRa.Models.Archive;
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class TestListItem : DesertUserControl
{
    public TestListItem()
    {
        InitializeComponent();
    }
}
