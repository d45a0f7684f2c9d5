/*
 * Describes one export format option with display text and extension, plus a selection flag whose
 * setter routes through ChangeProperty.
 */
namespace DrataRa.ViewModels
{
    public class ExportFileType : DesertViewModel
    {
        public ExportFileFormats ExportFileFormat { get; set; }
        public string Text { get; set; }
        public string Extension { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                this.ChangeProperty(ref isSelected, value, "IsSelected");
            }
        }

        /// <summary>
        /// Starts true, so every option counts as enabled unless set otherwise.
        /// </summary>
        public bool IsEnabledInCurrentSwVersion { get; set; } = true;
    }
}
