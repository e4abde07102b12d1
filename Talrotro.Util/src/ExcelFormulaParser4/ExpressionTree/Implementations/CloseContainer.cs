/*
 * A tree node with no members of its own, added where a closing parenthesis ends a container.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class CloseContainer : BaseExpressionTreeMember, ICloseContainer
    {
    }
}
