using Talrotro.Util.ExcelFormulaParser4.ExpressionTree;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces;
using Talrotro.Util.ExcelFormulaParser4.Parser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Talrotro.Util
{
    /// <summary>
    /// Same parameter model as ExcelFormula2 but built on the expression-tree parser; every
    /// SimpleOperand counts as a parameter.
    /// </summary>
    public class ExcelFormula4
    {

        #region Fields
        private readonly IExcelExpression _expressionTree;
        private readonly IBaseExpressionTreeMember[] listSimpleOperands; // array of params
        #endregion

        #region Constructor
        /// <summary>
        /// Construct Excel Formula
        /// </summary>
        /// <param name="tree">Expression tree of the formula</param>
        public ExcelFormula4(IExcelExpression tree)
        {
            _expressionTree = tree;
            listSimpleOperands = BuildParams(_expressionTree);
        }

        /// <summary>
        /// The one-argument form never throws on partial capture.
        /// </summary>
        public ExcelFormula4(string formula) : this(formula, false)
        {
        }
        /// <summary>
        /// Construct Excel Formula
        /// </summary>
        /// <param name="formula">Formula to parse</param>
        public ExcelFormula4(string formula, bool throwOnPartialCapture) : this(formula, throwOnPartialCapture, new CSVReader())
        {
        }
        /// <summary>
        /// Construct Excel Formula using a CSV Reader
        /// </summary>
        /// <param name="formula">Formula to parse</param>
        /// <param name="csvReader">CSV Reader</param>
        public ExcelFormula4(string formula, bool throwOnPartialCapture, ICSVReader csvReader)
        {
            // Unlike ExcelFormula2, the formula text goes to the parser with its '=' intact.
            var parser = new ExcelExpressionParser();
            _expressionTree = parser.ParseExpression(formula);
            listSimpleOperands = BuildParams(_expressionTree);
        }
        /// <summary>
        /// Parameters are listed in visitor order; replacement rebuilds this list on the cloned
        /// tree and relies on the same order to find the node at the given index.
        /// </summary>
        private IBaseExpressionTreeMember[] BuildParams(IExcelExpression tree)
        {
            var simpleOperands = new List<IBaseExpressionTreeMember>();
            Action<IBaseExpressionTreeMember, int> findParams =
                (n, i) =>
                {
                    if (n is SimpleOperand)
                        simpleOperands.Add(n);
                }; var visitor = new ExpressionTreeVisitor(tree);
            visitor.VisitTree(findParams);

            return simpleOperands.ToArray();
        }
        #endregion

        #region Properties
        public string[] Params
        {
            get
            {
                return listSimpleOperands.Select(node => node.Text).ToArray();
            }
        }
        #endregion

        #region replace params methods

        public ExcelFormula4 ReplaceStringParam(int index, string value)
        {
            return _ReplaceStringParam(index, value, true);
        }

        public ExcelFormula4 ReplaceStringParamNoQuote(int index, string value)
        {
            return _ReplaceStringParam(index, value, false);
        }

        /// <summary>
        /// Returns a new formula built from a serialized copy, so changing Text does not touch
        /// this instance's tree. An index outside the parameter list throws.
        /// </summary>
        private ExcelFormula4 _ReplaceStringParam(int index, string value, bool addQuote)
        {
            var tree = DeepCloneBySerialization(_expressionTree);
            // With quoting, value abc becomes "abc"; embedded quotes are not escaped.
            BuildParams(tree)[index].Text = addQuote ? ExcelFormula4.GetQuotedString(value) : value;
            return new ExcelFormula4(tree);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Converts the formula (tree) into a string.
        /// </summary>
        public override string ToString()
        {
            string formulaText = "";
            var visitor = new ExpressionTreeVisitor(_expressionTree);
            visitor.VisitTree(delegate (IBaseExpressionTreeMember n, int i)
            {
                // Concatenates each member's Text in visitor order to give back the formula text.
                formulaText += n.Text;
            });
            return formulaText;
        }
        #endregion

        #region Deep Clone

        private static IContainer DeepClone(IContainer source)
        {
            var clone = (Container)Activator.CreateInstance(source.GetType());
            foreach (var node in source.OpMembers)
            {
                clone.OpMembers.Add(node as IContainer == null ? node : DeepClone(node as IContainer));
            }
            return clone;
        }
        /// <summary>
        /// Gets the quoted string.
        /// </summary>
        private static string GetQuotedString(string data)
        {
            const string Format = "\"{0}\"";
            return string.Format(Format, data);
        }
        #endregion

        #region Private Utility

        /// <summary>
        /// Copies the tree by serializing and deserializing it. The node classes are
        /// [Serializable], and the binary formatter keeps the child-to-parent links.
        /// </summary>
        private static IExcelExpression DeepCloneBySerialization(IExcelExpression source)
        {
            using (var ms = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(ms, source);
                ms.Position = 0;
                return (IExcelExpression)bf.Deserialize(ms);
            }
        }
        #endregion
        static object syncObj = new object();
    }
}
