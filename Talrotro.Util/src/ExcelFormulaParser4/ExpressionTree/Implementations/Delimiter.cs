/*
 * Tree member for an argument delimiter whose text comes from a shared, changeable static setting.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class Delimiter : BaseExpressionTreeMember, IDelimiter
    {
        public static string LocalizedDelimiter = ",";

        public Delimiter()
        {
            // The value is copied at construction, so changing LocalizedDelimiter affects only
            // delimiters created afterwards.
            Text = LocalizedDelimiter;
        }
    }
}
