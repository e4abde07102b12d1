/*
 * Base for operand nodes; AsExcelExpression gives this node as an ExcelExpression, or null when it
 * is not one.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class Operand : BaseExpressionTreeMember, IOperand
    {
        public ExcelExpression AsExcelExpression { get { return this as ExcelExpression; } }
    }
}
