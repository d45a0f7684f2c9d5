/*
 * The constructor only loads the component tree declared in its markup.
 */
namespace DrataRa.Views;

public partial class PatientListItemUserControl : DesertUserControl
{
    public PatientListItemUserControl() => InitializeComponent();
}
