/*
 * Tree member with no members of its own; unlike Delimiter, it sets no default Text.
 */
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    using System;

    [Serializable]
    public class Separator : BaseExpressionTreeMember
    {
       
    }
}
