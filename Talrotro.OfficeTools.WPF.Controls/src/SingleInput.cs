/*
 * Two interchangeable ways of merging auto-complete text into an input. One treats the text as a
 * list separated by commas or semicolons and works only on its last entry; the other treats the
 * whole text as one entry. The three flag methods return true in the first and false in the
 * second.
 */
using System;
namespace Talrotro.OfficeTools.WPF.Controls
{
    public class CommaSeparatedInput : ICommaSeparatedInput
    {
        #region ICommaSeparatedInput implementation
        public string LastFragment(string entireText)
        {
            // LastIndexOfAny returns -1 when there is no separator, so Substring(0) yields the
            // whole text. For "a,b;c" the ';' at index 3 gives "c".
            int lastComma = entireText.LastIndexOfAny(new Char[] {',', ';'});
            
            return entireText.Substring(lastComma+1);
        }
        #endregion


        public string AppendToLastComma(string existingText, string autoCompleteText) {

            int lastComma = existingText.LastIndexOfAny(new Char[] {',', ';'});
                
            // Keeps everything up to and including the last separator, then adds the chosen text
            // and a comma. "a,b;c" with "cat" becomes "a,b;cat,"; with no separator the result is
            // "cat,".
            return existingText.Substring(0, lastComma+1) + autoCompleteText + ",";
        }

        public Boolean DoNotClearOnFocus() {
            return true;
        }
        
        public Boolean DoNotResetToDefaultText() {
            return true;
        }

        public Boolean DoNotRevertOffFocus() {
            return true;
        }
        
    }

    public class SingleInput : ICommaSeparatedInput
    {
        public string LastFragment(string entireText)
        {
            return entireText; // there is not fragment, the whole entry is the fragment
        }

        public string AppendToLastComma(string existingText, string autoCompleteText) {
            return autoCompleteText;
        }

        public Boolean DoNotClearOnFocus() {
            return false;
        }

        public Boolean DoNotResetToDefaultText() {
            return false;
        }

        public Boolean DoNotRevertOffFocus() {
            return false;
        }

      
    }
}
