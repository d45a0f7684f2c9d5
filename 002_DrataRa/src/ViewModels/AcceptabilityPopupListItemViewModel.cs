/*
 * View model for one row of the acceptability popup: a quality message with an optional
 * instruction. IsInstructionVisible is true only when the instruction is neither null nor empty,
 * so the one-argument constructor always gives a hidden instruction.
 */
namespace DrataRa.ViewModels
{
    public class AcceptabilityPopupListItemViewModel
    {
        public AcceptabilityPopupListItemViewModel(string qualityMessageText)
        {
            QualityMessageText = qualityMessageText;
        }

        public AcceptabilityPopupListItemViewModel(string qualityMessageText, string qualityMessageInstruction) : this(qualityMessageText)
        {
            QualityMessageInstruction = qualityMessageInstruction;
        }

        public string QualityMessageText { get; }

        public string QualityMessageInstruction { get; }

        public bool IsInstructionVisible => !string.IsNullOrEmpty(QualityMessageInstruction);
    }
}
