/*
 * Walks an expression tree depth first, visiting each node before its children and handing the
 * callback the node and its depth, with the root at 0. Only nodes that are Container instances are
 * descended into, through their OpMembers list in order. FindFirstMatch and FindAllMatches are
 * built on VisitTree, so both report matches in that same pre-order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree
{
    public class ExpressionTreeVisitor
    {
        private readonly IExcelExpression _expressionTree;

        public ExpressionTreeVisitor(IExcelExpression excelExpressionTree)
        {
            _expressionTree = excelExpressionTree;
        }

        public IBaseExpressionTreeMember FindFirstMatch(Predicate<IBaseExpressionTreeMember> predicate)
        {
            IBaseExpressionTreeMember rv = null;
            // The walk does not stop after a hit and the rest of the tree is still visited, but
            // once rv is set the predicate is no longer called, so the first node in pre-order
            // wins.
            VisitTree((n, i) =>
            {
                if (rv == null && predicate(n))
                {
                    rv = n;
                }
            });

            return rv;
        }

        public IEnumerable<IBaseExpressionTreeMember> FindAllMatches(Predicate<IBaseExpressionTreeMember> predicate)
        {
            List<IBaseExpressionTreeMember> rv = new List<IBaseExpressionTreeMember>();
            VisitTree((n, i) =>
            {
                if (predicate(n))
                {
                    rv.Add(n);
                }
            });

            return rv.AsEnumerable();
        }
        

        public void VisitTree(Action<IBaseExpressionTreeMember, int> visitor)
        {
            VisitNode(_expressionTree, 0, visitor);
        }

        private void VisitNode(IBaseExpressionTreeMember node, int indent, Action<IBaseExpressionTreeMember, int> visitor)
        {
            visitor(node, indent);
            Container container = node as Container;
            if (container != null)
            {
                container.OpMembers.ForEach(n =>
                {
                    VisitNode(n, indent + 1, visitor);
                });
            }
        }

    }
}
