/*
 * Turns a formula string into an expression tree by asking MarkerFinder for the next marker again
 * and again and passing each consecutive marker pair to an ActionResolver, until no marker is
 * left.
 */
using System;
using Talrotro.Util.ExcelFormulaParser4.Enumerations;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;
using Talrotro.Util.ExcelFormulaParser4.Factory;

namespace Talrotro.Util.ExcelFormulaParser4.Parser
{
    public class ExcelExpressionParser
    {
        private readonly IExpressionTreeFactory _expressionTreeFactory;
        private ActionResolver _actionResolver;

        public ExcelExpressionParser()
            : this(new ExcelExpressionTreeFactory())
        {
        }

        public ExcelExpressionParser(IExpressionTreeFactory expressionTreeFactory)
        {
            _expressionTreeFactory = expressionTreeFactory;
            _actionResolver = new ActionResolver(expressionTreeFactory);
        }

        public IExcelExpression ParseExpression(string input)
        {
            var markerFinder = new MarkerFinder();
            // A fresh resolver per call keeps each parse in its own tree; the one made in the
            // constructor is replaced here.
            _actionResolver = new ActionResolver(_expressionTreeFactory);

            input = TrimArrayBraces(input);

            // Starting as if an operator had just been read makes the leading text be handled like
            // any operand that follows an operator.
            MarkerTypeEnum currentMarker = MarkerTypeEnum.Operator;
            while (true)
            {
                string szMarker;

                string betweenMarker;
                string afterMarker;
                string ignored;
                var nextMarker = markerFinder.Find(input, out betweenMarker, out szMarker, out afterMarker, out ignored);
                _actionResolver.Execute(currentMarker, nextMarker, betweenMarker, szMarker);

                if (nextMarker == MarkerTypeEnum.None)
                {
                    break;
                }

                currentMarker = nextMarker;
                input = afterMarker;
            }

            return _actionResolver.Target.TrimStart();
        }

        private string TrimArrayBraces(string arrayFormula)
        {
            // For text starting with a brace, all leading and trailing braces are removed after
            // trimming, so {1,2} is parsed as 1,2.
            return arrayFormula.TrimStart().StartsWith("{")
                ? arrayFormula.Trim().TrimStart('{').TrimEnd('}')
                : arrayFormula;
        }
    }
}
