/*
 * Holds a popup's message and two button captions for binding.
 */
using DrataRa.Properties;

namespace DrataRa.ViewModels
{
  public class ValneviaPopupWindowViewModel: DesertViewModel
  {
    public string PopupText { get; set; }

    public string PopupAcceptButton { get; set; }

    public string PopupRefuseButton { get; set; }

    public ValneviaPopupWindowViewModel()
    {

    }

    /// <summary>
    /// A caption that is omitted or null falls back to the upper-cased confirmation or cancel
    /// resource.
    /// </summary>
    public ValneviaPopupWindowViewModel(string text, string leftButtonText = null, string rightButtonText = null)
    {
      PopupText = text;
      PopupAcceptButton = leftButtonText ?? AppResources.Confirmation.ToUpper();
      PopupRefuseButton = rightButtonText ?? AppResources.Cancel.ToUpper();
    }
  }


}
