/*
 * Simple operand carrying a typed Value in addition to its Text.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class Literal<T> : SimpleOperand, ILiteral<T>
    {
        public T Value
        {
            get;set;
        }
    }
}
