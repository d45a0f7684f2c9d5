/*
 * Exposes a command that opens the platinum information window as a modal dialog.
 */
using System;
using DrataRa.Views;

namespace DrataRa.ViewModels.Elements;

public class PlatinumOverlayViewModel : DesertViewModel
{
	public static SimpleCommand OverlayCommand => new SimpleCommand((Action)delegate
	{
		new PlatinumInfoWindow().ShowDialog();
	});

	public PlatinumOverlayViewModel()
	{
	}
}
