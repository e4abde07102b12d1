/*
 * Parses Excel formula text with several parsers and checks the pieces they extract or the text
 * they produce. ExcelFormula and ExcelFormulaExt split a single outer call into a name and
 * parameter texts. ExcelFormula2 and ExcelFormula4 rewrite one operand and return a new formula.
 * The other tests cover the expression-tree parser, the legacy DDE link reader, the
 * argument-offset lister and a report data wrapper that cuts call arguments.
 */
using System;
using System.Linq;
using Talrotro.Util;
using Talrotro.Util.Excel;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations;
using Talrotro.Util.ExcelFormulaParser4.Parser;
using Talrotro.Util.Report;
using Xunit;

namespace Talrotro.Util.Tests
{
    // Parse and rewrite an Excel formula.
    public class FormulaTests
    {
        [Fact]
        public void ExcelFormula_ParsesOuterCallAndRewritesIt()
        {
            // The comma inside the quoted string is not a separator, so there are two parameters.
            var f = new ExcelFormula("=BDP(\"IBM, US\",A1)");
            Assert.Equal("BDP", f.Name);
            Assert.Equal(new[] { "\"IBM, US\"", "A1" }, f.Params);
            Assert.Equal("=BDP(\"IBM, US\",\"X\")", f.ReplaceStringParam(1, "X").ToString());
            // This result still holds A1 after the replacement above, so every rewrite builds a
            // new formula and leaves f as it was.
            Assert.Equal("=BDP(\"IBM, US\",A1,\"PX_LAST\")", f.AddStringParams("PX_LAST").ToString());
            Assert.Equal("=BDP(A1)", f.RemoveParam(0).ToString());
            // ShrinkParams(1) keeps only the first parameter.
            Assert.Equal("=BDP(\"IBM, US\")", f.ShrinkParams(1).ToString());
            // Empty parentheses give no parameters, so AddParams appends 1 as the only one,
            // unquoted.
            Assert.Equal("=NOW(1)", new ExcelFormula("=NOW()").AddParams(1).ToString());
        }

        [Fact]
        public void ExcelFormula_StrictRejectsCompoundFormula()
        {
            // With strict set to true, two calls joined by an operator are refused.
            Assert.Throws<ArgumentException>(() => new ExcelFormula("=SUM(A1)+MAX(B1)", true));
        }

        [Fact]
        public void ExcelFormulaExt_KeepsOriginalText()
        {
            var f = new ExcelFormulaExt("=BDP( A1 , \"PX_LAST\" )");
            // The spaces around each parameter are kept, and ToString gives back the exact input.
            Assert.Equal(" \"PX_LAST\" ", f.Params[1]);
            Assert.Equal("=BDP( A1 , \"PX_LAST\" )", f.ToString());
        }

        [Fact]
        public void ExcelFormula2_ReplacesOperandAndLeavesSourceAlone()
        {
            var f = new ExcelFormula2("=SUM(A1, \"s\", Sheet1!$B$2:C3)+1");
            // Only references and numbers are listed as parameters; the string "s" is not, so
            // index 1 means Sheet1!$B$2:C3. The output has no leading "=".
            Assert.Equal(new[] { "A1", "Sheet1!$B$2:C3", "1" }, f.Params);
            var g = f.ReplaceStringParam(1, "IBM US Equity");
            Assert.Equal("SUM(A1, \"s\", \"IBM US Equity\")+1", g.ToString());
            Assert.Equal("SUM(A1, \"s\", Sheet1!$B$2:C3)+1", f.ToString());
        }

        [Fact]
        public void ExcelExpressionParser_BuildsFunctionTree()
        {
            var parser = new ExcelExpressionParser();
            var tree = parser.ParseExpression("=SUM(A1,B2)");
            Assert.True(tree.WellFormed);
            var sum = Assert.IsType<Function>(Assert.Single(tree.OpMembers));
            Assert.Equal("SUM", sum.Name);
            // The function's members include the separators and the closing parenthesis as items
            // of their own.
            Assert.Equal(new[] { "A1", ",", "B2", ")" }, sum.OpMembers.Select(m => m.Text));
            Assert.IsType<Delimiter>(sum.OpMembers[1]);
            // The same parser reads the next formula on its own: a comparison, then an array constant.
            var compare = parser.ParseExpression("=A1<B1");
            Assert.Equal(new[] { "A1", "<", "B1" }, compare.OpMembers.Select(m => m.Text));
            Assert.IsType<Operator>(compare.OpMembers[1]);
            // The array constant becomes a single operand whose Vector holds the three numbers.
            var array = Assert.IsType<SimpleOperand>(Assert.IsType<Function>(parser.ParseExpression("=SUM({1,2,3})").OpMembers[0]).OpMembers[0]);
            Assert.Equal(new[] { "1", "2", "3" }, array.Vector.Select(v => v.ToString()));
        }

        [Fact]
        public void ExcelFormula4_ReplacesParamAndLeavesSourceAlone()
        {
            var f = new ExcelFormula4("=BDP(A1,\"PX_LAST\")");
            // Unlike ExcelFormula2, quoted strings count as parameters here, with their quotes.
            Assert.Equal(new[] { "A1", "\"PX_LAST\"" }, f.Params);
            Assert.Equal("BDP(\"IBM US Equity\",\"PX_LAST\")", f.ReplaceStringParam(0, "IBM US Equity").ToString());
            Assert.Equal("BDP(A1,VOLUME)", f.ReplaceStringParamNoQuote(1, "VOLUME").ToString());
            Assert.Equal("BDP(A1,\"PX_LAST\")", f.ToString());
        }

        [Fact]
        public void ExcelDDEFormula_ReadsLegacyLink()
        {
            // The name is the text before "!". The bracketed field list has its spaces turned into
            // underscores, and (H) becomes the Orientation parameter. Looking up "fill" finds
            // "Fill=0", so named-parameter lookup ignores case.
            var f = new ExcelDDEFormula("=BLP|M!'IBM US Equity,[PX LAST,VOLUME](H),Fill=0'");
            Assert.Equal("BLP|M", f.Name);
            Assert.Equal("IBM US Equity", f.Ticker);
            Assert.Equal(new[] { "PX_LAST", "VOLUME" }, f.Fields);
            Assert.Equal(new[] { "IBM US Equity", "PX_LAST,VOLUME" }, f.UnnamedParams);
            Assert.Equal("0", f.NamedParams["fill"]);
            Assert.Equal("H", f.NamedParams["Orientation"]);
        }

        [Fact]
        public void ExcelFormulaArgumentOffsets_ListsReferencedCells()
        {
            // Offsets count columns, then rows, from A1: A1:B2 gives four offsets with the column
            // changing fastest, C3 gives (2, 2), and the string and the whole column D:D add none.
            var offsets = new ExcelFormulaArgumentOffsets().Offsets("=BDH(A1:B2,\"x\",C3,D:D)");
            Assert.Equal(new[] { new Offset(0, 0), new Offset(1, 0), new Offset(0, 1), new Offset(1, 1), new Offset(2, 2) }, offsets);
        }

        [Fact]
        public void ReportDataFormulaTruncater_CutsCallsOnly()
        {
            // Function calls lose their argument list, while a plain reference such as =A1 is left
            // whole.
            var data = new ReportDataFormulaTruncater(new ReportDataAdaptor(new object[] { "=SUM(A1:A3)", "=A1" }, false));
            Assert.Equal("=SUM()", data[0, 0]);
            Assert.Equal("=A1", data[1, 0]);
        }
    }
}
