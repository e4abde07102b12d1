/*
 * Defines what a comma-separated input control implements: three flags for focus and default-text
 * behaviour, and two helpers for the text fragment after the last comma.
 */
namespace Talrotro.OfficeTools.WPF.Controls
{
    public interface ICommaSeparatedInput
    {
        bool DoNotClearOnFocus();
        bool DoNotResetToDefaultText();
        bool DoNotRevertOffFocus();
        string LastFragment(string entireText);
        string AppendToLastComma(string existingText, string autoCompleteText);
    }
}
