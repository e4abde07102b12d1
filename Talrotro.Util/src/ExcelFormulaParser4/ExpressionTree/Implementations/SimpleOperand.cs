/*
 * Turns the operand's Text into a Vector of SimpleOperandValue items, calling ParseText on each
 * item so it can read its own text. Brace-enclosed text gives one item per element; any other text
 * gives a single item. Text must be set before ParseText is called.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
  using System;

  [Serializable]
  public class SimpleOperand : Operand, ISimpleOperand
    {
        public SimpleOperand()
        {
            
        }

        public SimpleOperand(string text)
        {
            Text = text;
        }

        public bool IsArray { get; set; }

      //dynamically assigned later upon examination of text property
        public ISimpleOperandValue[] Vector { get; set; }

        /// <summary>
        /// Text in braces is read as an array constant; anything else becomes a one-element Vector.
        /// </summary>
        public void ParseText()
        {
            var trimmed = Text.Trim();
            if (trimmed.StartsWith("{")
                && trimmed.EndsWith("}"))
            {
                IsArray = true;
                // parse array text    
                var matches = new Regex(
                    @"\{?\s*(?<item>(?<quoted>"")?(?(quoted).*?""|[^\s,;\}]+))\s*[,|\}|;]",
                    RegexOptions.ExplicitCapture | RegexOptions.Compiled).Matches(trimmed);

                // Each match gives one element: a quoted item runs to the next quote, otherwise to
                // whitespace, comma, semicolon or brace. For example, "{1, 2; 3}" gives "1", "2"
                // and "3".
                Vector = matches.Cast<Match>().Select(m =>
                {
                    var value = new SimpleOperandValue { Text = m.Groups["item"].Captures[0].Value };
                    value.ParseText();
                    return value;
                }).ToArray();
            }
            else
            {
                // The whole trimmed text, separators included, becomes the single element.
                var value = new SimpleOperandValue { Text = trimmed };
                value.ParseText();
                Vector = new[] { value };
            }
        }
    }
}
