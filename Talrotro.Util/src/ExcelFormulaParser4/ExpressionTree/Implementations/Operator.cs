/*
 * Operator node with no members of its own; its symbol is held in Text.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class Operator : BaseExpressionTreeMember, IOperator
    {
    }
}
