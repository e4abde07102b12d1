/*
 * Holds an operand's text; ParseText records whether the whitespace-trimmed text is wrapped in
 * double quotes, then strips surrounding whitespace and one outer pair of quotes, so a quoted ab
 * with spaces around becomes ab with IsQuoted true.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.Extensions;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class SimpleOperandValue : ISimpleOperandValue
    {
        public string Text { get; set; }
        public bool IsQuoted { get; set; }

        public void ParseText()
        {
            IsQuoted = Text.IsQuoted();
            Text = Text.Trim("\"");
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
