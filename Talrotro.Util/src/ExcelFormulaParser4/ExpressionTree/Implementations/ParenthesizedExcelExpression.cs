/*
 * Adds no members and differs from ExcelExpression only in its type and interface.
 */
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    using System;

    [Serializable]
    public class ParenthesizedExcelExpression : ExcelExpression, IParenthesizedExcelExpression
    {

    }
}
