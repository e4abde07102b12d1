/*
 * Wraps a parse tree for an Excel formula, either built here with Parser and Scanner or handed in,
 * and treats tokens of six types as the formula's parameters. BuildParams walks the tree with
 * ParseTreeVisitor and keeps those nodes in visiting order, and Params exposes their text.
 * Replacing a parameter copies the tree, edits one token's text and wraps the copy in a new
 * ExcelFormula2. ToString walks the tree again to concatenate token text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrotro.Util
{
    public class ExcelFormula2
    {
        #region Fields
        private readonly ParseTree _parseTree;
        private readonly ParseNode[] listSimpleOperands; // array of params
        #endregion

        #region Constructor
        /// <summary>
        /// Construct Excel Formula
        /// </summary>
        /// <param name="tree">Parse tree of the formula</param>
        public ExcelFormula2(ParseTree tree)
        {
            _parseTree = tree;
            // The list holds node references, so Params reads whatever text those tokens carry
            // when it is called.
            listSimpleOperands = BuildParams(_parseTree);
        }

        public ExcelFormula2(string formula) : this(formula, false)
        {
        }
        /// <summary>
        /// Construct Excel Formula
        /// </summary>
        /// <param name="formula">Formula to parse</param>
        public ExcelFormula2(string formula, bool throwOnPartialCapture) : this(formula, throwOnPartialCapture, new CSVReader())
        {
        }
        /// <summary>
        /// Construct Excel Formula using a CSV Reader
        /// </summary>
        /// <param name="formula">Formula to parse</param>
        /// <param name="csvReader">CSV Reader</param>
        public ExcelFormula2(string formula, bool throwOnPartialCapture, ICSVReader csvReader)
        {
            // Remove the '=' Sign!
            formula = formula.Substring(1);
            var parser = new Parser(new Scanner());
            _parseTree = parser.Parse(formula);
            listSimpleOperands = BuildParams(_parseTree);
        }

        private ParseNode[] BuildParams(ParseTree tree)
        {
            var simpleOperands = new List<ParseNode>();
            Action<ParseNode, int> findParams = (n, i) =>
                                                {
                                                    bool isSimpleOperand = true;
                                                    switch (n.Token.Type)
                                                    {
                                                        // Only these six token types count as parameters;
                                                        // every other token type is skipped.
                                                        case TokenType.KEYWORD:
                                                        case TokenType.CELLADDRESS:
                                                        case TokenType.BOOLEAN:
                                                        case TokenType.ERROR:
                                                        case TokenType.NUMBER:
                                                        case TokenType.NAMEDRANGE:
                                                            isSimpleOperand = true;
                                                            break;

                                                        default:
                                                            isSimpleOperand = false;
                                                            break;
                                                    }

                                                    if (isSimpleOperand)
                                                        simpleOperands.Add(n);
                                                };
            // The order in which the visitor reaches nodes defines the parameter indices used by
            // Params and the replace methods.
            var visitor = new ParseTreeVisitor(tree);
            visitor.VisitTree(findParams);

            return simpleOperands.ToArray();
        }
        #endregion

        #region Properties
        public string[] Params
        {
            get
            {
                return listSimpleOperands.Select(node => node.Token.Text).ToArray();
            }
        }
        #endregion

        #region replace params methods

        /// <summary>
        /// Wraps value in double quotes before substitution, so abc becomes "abc" in the formula
        /// text.
        /// </summary>
        public ExcelFormula2 ReplaceStringParam(int index, string value)
        {
            return _ReplaceStringParam(index, value, true);
        }

        public ExcelFormula2 ReplaceStringParamNoQuote(int index, string value)
        {
            return _ReplaceStringParam(index, value, false);
        }

        private ExcelFormula2 _ReplaceStringParam(int index, string value, bool addQuote)
        {
            // A fresh ParseTree receives copies of this tree's child nodes made by DeepClone.
            // BuildParams is rerun over the copy, so index picks the node at the same position.
            var tree = new ParseTree();
            tree.Nodes.AddRange(DeepClone(_parseTree).Nodes);
            // An index outside the parameter list throws ArgumentOutOfRangeException from the
            // array access.
            BuildParams(tree)[index].Token.Text = addQuote ? ExcelFormula2.GetQuotedString(value) : value;
            return new ExcelFormula2(tree);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Converts the formula (tree) into a string.
        /// </summary>
        public override string ToString()
        {
            string formulaText = "";
            var visitor = new ParseTreeVisitor(_parseTree);
            visitor.VisitTree(delegate(ParseNode n, int i)
                              {
                                  // The Start root contributes no text, and the '=' stripped in
                                  // the constructor is not put back.
                                  formulaText += n.Token.Type == TokenType.Start ? string.Empty : n.Token.Text;
                              });
            return formulaText;
        }
        #endregion

        #region Deep Clone

        private static ParseNode DeepClone(ParseNode source)
        {
            // Each node is recreated through CreateNode with its token and text, and its children
            // are copied recursively in order, so recursion depth equals tree depth.
            var clone = source.CreateNode(source.Token, source.Text);
            foreach (var node in source.Nodes)
            {
                clone.Nodes.Add(DeepClone(node));
            }
            return clone;
        }

        #endregion

        #region Private Utility

        /// <summary>
        /// Gets the quoted string.
        /// </summary>
        private static string GetQuotedString(string data)
        {
            const string Format = "\"{0}\"";
            return string.Format(Format, data);
        }
        #endregion
    }
}
