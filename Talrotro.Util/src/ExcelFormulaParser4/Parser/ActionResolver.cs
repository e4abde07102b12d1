/*
 * Builds the expression tree one step at a time as the parser reports each pair of consecutive
 * markers. Two action tables decide each step: the first handles the text between the two markers,
 * the second the next marker's own text. New nodes go into a current container, starting at the
 * root expression; opening a function or parenthesis descends into a new container, and a closing
 * parenthesis climbs back to its parent. Target exposes the root once all markers are processed.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.Enumerations;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;
using Talrotro.Util.ExcelFormulaParser4.Factory;

namespace Talrotro.Util.ExcelFormulaParser4.Parser
{
    public class ActionResolver
    {
        /// <summary>
        /// Both tables are indexed [current marker, next marker]: the commented row labels are the
        /// current marker and the column labels the next one, so the enum's numeric values must
        /// follow that order (five current kinds, six next kinds including None).
        /// </summary>
        private readonly BuildPartDelegate[,] ActionTable1;
        private readonly BuildPartDelegate[,] ActionTable2;
        private readonly IExcelExpression _target;
        private readonly IExpressionTreeFactory _expressionTreeFactory;
        private IContainer _currentContainer;

        public ActionResolver(IExpressionTreeFactory expressionTreeFactory)
        {
            _expressionTreeFactory = expressionTreeFactory;
            _target = new ExpressionTree.Implementations.ExcelExpression();
            _currentContainer = _target;

            // Decides what the text between two markers becomes. In most cells it is a simple
            // operand; it goes to AddUnknown, which ignores blank text, when it comes right before
            // an opening parenthesis or function, right after a closing parenthesis, or at the end
            // of input after anything but an operator.
            ActionTable1 = new BuildPartDelegate[,] {
					                       // O,D,OpenP,Function,CloseP,None
					/* Operator */		{ AddSimpleOperand, AddSimpleOperand, AddUnknown, AddUnknown, AddSimpleOperand, AddSimpleOperand },
					
					/* Delimiter */   	{ AddSimpleOperand, AddSimpleOperand, AddUnknown, AddUnknown, AddSimpleOperand, AddUnknown },
					
					/* OpenP */   		{ AddSimpleOperand, InvalidMarkerSequence, AddUnknown, AddUnknown, AddSimpleOperand, AddUnknown },
					
					/* Function */ 		{ AddSimpleOperand, AddSimpleOperand, AddUnknown, AddUnknown, AddSimpleOperand, AddUnknown },
					
					/* CloseP */ 		{ AddUnknown, AddUnknown, InvalidMarkerSequence, InvalidMarkerSequence, AddUnknown, AddUnknown },
				};

            // Decides what node the next marker itself becomes; a None marker adds nothing, while
            // an opening parenthesis followed by a comma, or a closing parenthesis followed by an
            // opening one or a function, throws through InvalidMarkerSequence.
            ActionTable2 = new BuildPartDelegate[,] {
					                             	// O,D,OpenP,Function,CloseP,None
					                            /* Operator */ { AddOperator, AddDelimiter, AddParenthesizedExpression,	AddFunction, CloseContainer, NoOp },
					
					                            /* Delimiter */    { AddOperator, AddDelimiter, AddParenthesizedExpression,	AddFunction, CloseContainer, NoOp },
					
					                            /* OpenP */    { AddOperator, InvalidMarkerSequence, AddParenthesizedExpression,	AddFunction, CloseContainer, NoOp },
					
					                            /* Function */ { AddOperator, AddDelimiter, AddParenthesizedExpression, AddFunction, CloseContainer, NoOp },
					
					                            /* CloseP */ 	{ AddOperator, AddDelimiter, InvalidMarkerSequence, InvalidMarkerSequence, CloseContainer, NoOp },
				                            };

        }

        public IExcelExpression Target
        {
            get { return _target; }
        }


        /// <summary>
        /// The text action runs before the marker action, so an operand lands in the tree ahead of
        /// the operator or container that follows it. For A1+B2 starting from Operator, the first
        /// call gets Operator then "+" and adds operand A1 and operator +; the second gets Operator
        /// then None and adds operand B2, with NoOp for the empty marker.
        /// </summary>
        public void Execute(MarkerTypeEnum currentMarker, MarkerTypeEnum nextMarker, string betweeMarker, string szMarker)
        {
            var col = (int)currentMarker;
            var row = (int)nextMarker;

            var action1 = ActionTable1[col, row];
            action1(betweeMarker);

            var action2 = ActionTable2[col, row];
            action2(szMarker);
        }

        private void AddDelimiter(string szMarker)
        {
            var curr = _expressionTreeFactory.Create<IDelimiter>();
            curr.Parent = _currentContainer;
            _currentContainer.Add(curr);
            curr.ParseInterior();
        }

        private void AddOpMember<T>(string text) where T : IBaseExpressionTreeMember
        {
            var node = _expressionTreeFactory.Create<T>();
            node.Text = text;
            node.Parent = _currentContainer;
            _currentContainer.Add(node);
            node.ParseInterior();
        }

        private void AddOperator(string szMarker)
        {
            AddOpMember<IOperator>(szMarker);
        }

        private void AddSimpleOperand(string betweenMarker)
        {
            var curr = _expressionTreeFactory.Create<ISimpleOperand>();
            curr.Text = betweenMarker;
            curr.ParseText();
            curr.Parent = _currentContainer;
            _currentContainer.Add(curr);
            curr.ParseInterior();
        }

        private void AddCloseContainer(string betweenMarker)
        {
            AddOpMember<ICloseContainer>(betweenMarker);
        }

        /// <summary>
        /// The new container is added to the current one and then becomes current, so every node
        /// added until the matching CloseContainer lands inside it.
        /// </summary>
        private void AddContainer<T>(string szMarker) where T : IContainer
        {
            var c = _expressionTreeFactory.Create<T>();
            c.Parent = _currentContainer;
            c.Text = szMarker;
            if (_currentContainer != null)
            {
                _currentContainer.Add(c);
            }
            _currentContainer = c;
            _currentContainer.ParseInterior();
        }

        private void AddFunction(string szMarker)
        {
            AddContainer<IFunction>(szMarker);
            var f = _currentContainer as IFunction;
            if (f != null)
            {
                f.ParseText();
            }
            else
            {
                throw new ApplicationException("AddFunction failed");
            }
        }

        private void AddParenthesizedExpression(string szMarker)
        {
            AddContainer<IParenthesizedExcelExpression>(szMarker);
        }

        /// <summary>
        /// Text that is not blank becomes an unknown node and marks the whole expression as not
        /// well formed; blank text adds nothing.
        /// </summary>
        public void AddUnknown(string betweenMarker)
        {
            if (! string.IsNullOrEmpty(betweenMarker.Trim()))
            {
                _target.WellFormed = false;
                var unknown = _expressionTreeFactory.Create<IUnknown>();
                unknown.Text = betweenMarker;
                unknown.Parent = _currentContainer;
                _currentContainer.Add(unknown);
                _target.AddUnknown(unknown);
                unknown.ParseInterior();
            }
        }

        /// <summary>
        /// The close node is added while still inside the container it ends, and only then does the
        /// current container move up to its parent.
        /// </summary>
        private void CloseContainer(string betweenMarker)
        {
            AddCloseContainer(betweenMarker);
            _currentContainer = _currentContainer.Parent;
        }

        private void InvalidMarkerSequence(string betweenMarker)
        {
            throw new ApplicationException("InvalidMarkerSequence");
        }

        private void NoOp(string betweenMarker)
        {
        }

        delegate void BuildPartDelegate(string input);
    }
}
