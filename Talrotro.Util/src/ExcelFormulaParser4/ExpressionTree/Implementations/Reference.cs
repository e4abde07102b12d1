/*
 * Simple operand node that stores a string Value separately from its Text.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class Reference:SimpleOperand,IReference
    {
        public string Value
        {
            get;
            set;
        }
    }
}
