
/*
 * Markup-backed control whose constructor only loads its XAML-declared layout via
 * InitializeComponent.
 */
namespace DrataRa.Views;

public partial class GroupManagementPopup : DesertUserControl{
  public GroupManagementPopup(){
    InitializeComponent();
  }
}
