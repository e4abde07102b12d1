/*
 * Packs a list of strings into one string and back again. Each item is written as its length, an
 * equals sign and its text, so items may themselves hold equals signs or digits.
 */
using System.Collections.Generic;
using System.Text;

namespace Talrotro.Util.Messaging
{
    /// <summary>
    /// Helper class to store a list of strings in a single length-prefixed string
    /// </summary>
    public static class MessageHelper
    {
        public static string SerializeArray(IList<string> inputList)
        {
            if ((inputList == null) || (inputList.Count == 0))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (string item in inputList)
            {
                int itemLength = item.Length;
                if( itemLength > 0 )
                {
                    // For example, ["ab", "", "x"] becomes "2=ab0=1=x"; a null or empty list
                    // becomes an empty string.
                    sb.AppendFormat("{0}={1}", itemLength, item);
                }
                else
                {
                    sb.AppendFormat("{0}=", itemLength);
                }
            }

            return sb.ToString();
       }


        /// <summary>
        /// Parses that format back. Null or empty input gives an empty list and true; any malformed
        /// part clears the list and returns false.
        /// </summary>
        public static bool TryDeserializeArray(string input, out List<string> outputList)
        {
            outputList = new List<string>();

            if (string.IsNullOrEmpty(input))
            {
                return true;
            }

            int index = 0;
            bool bValid = true;
            int inputLength = input.Length;
            do
            {
                int next = input.IndexOf("=", index);
                // No equals sign left, or one at the very start of the input, means the length is
                // missing.
                if (next <= 0)
                {
                    bValid = false;
                    break;
                }
                int length;
                if (!int.TryParse(input.Substring(index, next - index), out length) || (length < 0))
                {
                    bValid = false;
                    break;
                }

                int val = index + (next - index) + 1;
                if (length > 0)
                {
                    // Rejects a length that runs past the end of the input, as in "5=ab".
                    if (val + length > inputLength)
                    {
                        bValid = false;
                        break;
                    }
                    outputList.Add(input.Substring(val, length));
                }
                else
                {
                    outputList.Add(string.Empty);
                }

                // The parsed length is never negative here, so index always moves forwards.
                index = val + length;
            } while (bValid && (index < inputLength));

            if (!bValid)
            {
                outputList.Clear();
            }

            return bValid;
        }
    }
}
