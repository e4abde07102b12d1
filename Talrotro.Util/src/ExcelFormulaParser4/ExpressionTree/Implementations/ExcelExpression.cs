/*
 * Expression container that can strip a leading empty operand and "=" from its members.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations
{
    [Serializable]
    public class ExcelExpression : Container, IExcelExpression
    {
        /// <summary>
        /// Removes the first two members only when member 0 is an ISimpleOperand with null or empty
        /// Text and member 1 is an IOperator whose trimmed Text is "="; for example, ["", "=", A1]
        /// becomes [A1]. Returns this for chaining.
        /// </summary>
        public ExcelExpression TrimStart()
        {
            var prune = false;
            for (int a = 0; a < OpMembers.Count; a++)
            {
                var item = OpMembers[a];

                if (a == 0)
                {
                    if ((item is ISimpleOperand) &&
                        string.IsNullOrEmpty(item.Text))
                    {
                        continue;
                    }
                    // Any other first member ends the check with nothing removed.
                    break;
                }

                if (a == 1)
                {
                    if ((item is IOperator) &&
                        item.Text.Trim() == "=")
                    {
                        prune = true;
                        break;
                    }

                    break;
                }
            }

            if (prune)
            {
                OpMembers.RemoveAt(0);
                OpMembers.RemoveAt(0);
            }

            return this;
        }
    }
}
