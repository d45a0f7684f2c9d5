/*
 * Supplies static commands for a disclaimer popup: one closes it, and the other opens ArtiQUrl in
 * the external browser.
 */
using DrataRa.Helpers.Utilities;
using DrataRa.Services;

namespace DrataRa.ViewModels;

public class ArtiQDisclaimerViewModel : DesertViewModel
{
		public static SimpleCommand CloseCommand => new(() => PopupUtility.ClosePopup());

		public static string ArtiQUrl { get; set; } = "https://www.artiq.eu/";
		
		public static SimpleCommand OpenArtiQLinkCommand => new(() => BrowseUrlUtility.OpenUrlWithExternalBrowser(ArtiQUrl));
}
