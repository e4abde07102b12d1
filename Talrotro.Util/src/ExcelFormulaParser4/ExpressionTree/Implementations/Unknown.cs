/*
 * Simple operand kind that Container.AddUnknown accepts; the string constructor passes its text to
 * the SimpleOperand base.
 */
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    using System;

    [Serializable]
    public class Unknown : SimpleOperand, IUnknown
    {
        public Unknown()
        {
        }

        public Unknown(string text) : base(text)
        {
        }
    }
}
