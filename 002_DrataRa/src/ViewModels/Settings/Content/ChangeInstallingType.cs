/*
 * Declares a parameterless delegate that returns nothing, for installing-type change callbacks.
 */
namespace DrataRa.ViewModels.Settings.Content;

public delegate void ChangeInstallingType();
