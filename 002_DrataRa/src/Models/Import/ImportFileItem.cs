/*
 * A selectable import file type in a view model list: its image swaps between the selected and
 * unselected bitmaps as selection changes, and a click raises OnCheckingChange with the command
 * parameter cast to an item.
 */
using ValneviaUtilities.ViewModels;
using System;
using System.Windows.Media.Imaging;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Models.Import;

public class ImportFileItem : BaseViewModel
{
    public string Title { get; set; }

    public ImportFileType FileType { get; set; }

    public string FileExtension { get; set; }

    public BitmapImage selectedImage;

    public BitmapImage unselectedImage;

    private BitmapImage imageData;

    public BitmapImage ImageData { get => imageData; set => ChangeProperty(ref imageData, value); }

    public event Action<ImportFileItem> OnCheckingChange;

    public bool IsEnabledInCurrentSwVersion { get; set; } = true;

    private bool isSelected;

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // Forced to false when the item is disabled for the current software version, so
            // setting true there stores false and shows the unselected image.
            var IsItemEnabled = value && IsEnabledInCurrentSwVersion;
            ChangeProperty(ref isSelected, IsItemEnabled);
            if (IsItemEnabled)
            { ImageData = selectedImage; }
            else
            { ImageData = unselectedImage; }
        }
    }

    /// <summary>
    /// A new command is built on every read.
    /// </summary>
    public RelayCommand ClickCommand => new(ClickOnCheckBox);

    private void ClickOnCheckBox(object obj) => OnCheckingChange?.Invoke(obj as ImportFileItem);
}
