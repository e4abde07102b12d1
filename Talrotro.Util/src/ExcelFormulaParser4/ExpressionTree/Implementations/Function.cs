/*
 * Function node whose name is taken from the start of its text and whose arguments are the operand
 * members it contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class Function:Container,IFunction
    {
        public string Name
        {
            get;
            set;
        }

        
        public IEnumerable<IOperand> Arguments
        {
            get
            {
                // Filters lazily, so each enumeration reflects the current OpMembers and skips
                // members that are not IOperand.
                return OpMembers.OfType<IOperand>();
            }
        }


        public void ParseText()
        {
            var expression = Text.Trim();
            // Example: Text " SUM(A1:B2)" trims to "SUM(A1:B2)" and yields Name "SUM"; "IF (x"
            // yields "IF".
            var pieces = expression.Split(new[] { ' ', '(' }); // space or (
            if (pieces.Length > 0)
            {
                Name = pieces.First(); // first match 
            }
            else
            {
                Name = expression;
            }
        }
    }
}
