/*
 * Parser drives Scanner one grammar step at a time. At each step it calls LookAhead with the token
 * types that can start the current rule, then Scan for the chosen terminal. Whitespace the scan
 * stepped over becomes WHITESPACE nodes just before that terminal, under the same parent.
 * Non-terminals carry empty text and record where the scanner stood. An unexpected token never
 * stops the parse: it becomes an error plus an _UNDETERMINED_ node covering the rest of the input,
 * after which only EOF can follow. Scanner and Parser keep position and tree between calls, so one
 * instance parses one string at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Talrotro.Util
{
    // A TinyPG-style recursive-descent parser for the Excel formula text that ExcelFormula2 reads
    // (the text after the leading '='). Grammar:
    //   Start                   -> Expression? EOF;
    //   Expression              -> (OPERATOR | Operand)+   (operands and operators alternate);
    //   Operand                 -> Function | ParenthesizedExpression | SimpleOperand | Literal;
    //   Function                -> FUNCTIONNAME BRACKETOPEN (Expression? (COMMA Expression?)*)? BRACKETCLOSE;
    //   ParenthesizedExpression -> BRACKETOPEN Expression? BRACKETCLOSE;
    //   SimpleOperand           -> CELLADDRESS | BOOLEAN | ERROR | NUMBER | NAMEDRANGE | KEYWORD;
    //   Literal                 -> STRING | ARRAY;
    // Whitespace is kept as WHITESPACE nodes, so the terminals' texts in pre-order give the input back.
    // Text that fits nowhere becomes one _UNDETERMINED_ node and an entry in ParseTree.Errors.

    public enum TokenType
    {
        // Non-terminals
        Start,
        Expression,
        Operand,
        SimpleOperand,
        Literal,
        Function,
        ParenthesizedExpression,

        // Terminals
        KEYWORD,
        CELLADDRESS,
        BOOLEAN,
        ERROR,
        NUMBER,
        NAMEDRANGE,
        STRING,
        ARRAY,
        FUNCTIONNAME,
        BRACKETOPEN,
        BRACKETCLOSE,
        COMMA,
        OPERATOR,
        WHITESPACE,
        EOF,
        _UNDETERMINED_
    }

    /// <summary>
    /// A value type, so a node copied with ParseNode.CreateNode(source.Token, ...) owns its token.
    /// </summary>
    [Serializable]
    public struct Token
    {
        public TokenType Type { get; set; }
        public string Text { get; set; }
        public int StartPos { get; set; }
        public int Length { get; set; }
    }

    [Serializable]
    public class ParseTree : ParseNode
    {
        /// <summary>
        /// Parser.Terminal adds one entry here per unexpected terminal; an empty list means the
        /// whole input fitted the grammar.
        /// </summary>
        public ParseErrors Errors = new ParseErrors();

        /// <summary>
        /// The root itself has type Start. Parser then adds its own Start non-terminal as the
        /// root's only child, so the grammar's Start node sits at depth 1.
        /// </summary>
        public ParseTree()
            : base(new Token { Type = TokenType.Start, Text = string.Empty }, "ParseTree")
        {
        }
    }

    /// <summary>
    /// Visits each node before its children; the root has depth 0.
    /// </summary>
    public class ParseTreeVisitor
    {
        private readonly ParseTree _tree;

        public ParseTreeVisitor(ParseTree tree)
        {
            _tree = tree;
        }

        public void VisitTree(Action<ParseNode, int> visitor)
        {
            VisitNode(_tree, 0, visitor);
        }

        /// <summary>
        /// Children are visited in list order, so terminals come out in input order.
        /// </summary>
        private static void VisitNode(ParseNode node, int depth, Action<ParseNode, int> visitor)
        {
            visitor(node, depth);
            foreach (var child in node.Nodes)
                VisitNode(child, depth + 1, visitor);
        }
    }

    public class Scanner
    {
        /// <summary>
        /// Every pattern begins with \G, so Match(input, start) only matches at start and never
        /// further along the string. FUNCTIONNAME needs a following "(", so "SUM(" is a function
        /// name, while a plain "SUM" scans as KEYWORD. OPERATOR lists "&lt;&gt;", "&lt;=" and
        /// "&gt;=" first, so "&lt;=" is one two-character token. STRING accepts doubled quotes
        /// inside. ARRAY ends at the first "}". EOF matches only at the end and has length 0.
        /// </summary>
        private static readonly Dictionary<TokenType, Regex> Patterns = new Dictionary<TokenType, Regex>
        {
            { TokenType.WHITESPACE, new Regex(@"\G\s+") },
            { TokenType.FUNCTIONNAME, new Regex(@"\G[A-Za-z_][\w\.]*(?=\s*\()") },
            { TokenType.BRACKETOPEN, new Regex(@"\G\(") },
            { TokenType.BRACKETCLOSE, new Regex(@"\G\)") },
            { TokenType.COMMA, new Regex(@"\G,") },
            { TokenType.OPERATOR, new Regex(@"\G(<>|<=|>=|[-+*/^&=<>%:])") },
            { TokenType.STRING, new Regex(@"\G""([^""]|"""")*""") },
            { TokenType.ARRAY, new Regex(@"\G\{[^}]*\}") },
            { TokenType.CELLADDRESS, new Regex(@"\G((\[[^\]]+\])?('([^']|'')+'|[A-Za-z_][\w\.]*)!)?(\$?[A-Za-z]{1,3}\$?\d+(:\$?[A-Za-z]{1,3}\$?\d+)?|\$?[A-Za-z]{1,3}:\$?[A-Za-z]{1,3}|\$?\d+:\$?\d+)") },
            { TokenType.BOOLEAN, new Regex(@"\G(?i:TRUE|FALSE)") },
            { TokenType.ERROR, new Regex(@"\G#(NULL!|DIV/0!|VALUE!|REF!|NAME\?|NUM!|N/A)") },
            { TokenType.NUMBER, new Regex(@"\G(\d+(\.\d*)?|\.\d+)([eE][-+]?\d+)?") },
            { TokenType.NAMEDRANGE, new Regex(@"\G(\[[^\]]+\])?('([^']|'')+'|[A-Za-z_][\w\.]*)![A-Za-z_\\][\w\.]*") },
            { TokenType.KEYWORD, new Regex(@"\G[A-Za-z_\\][\w\.]*") },
            { TokenType.EOF, new Regex(@"\G\z") },
        };

        /// <summary>
        /// input and pos are the only scanning state; pos changes only in Init and Scan.
        /// </summary>
        private string input;
        private int pos;

        /// <summary>
        /// The whitespace the last Scan stepped over before its token.
        /// </summary>
        public List<Token> Skipped = new List<Token>();

        /// <summary>
        /// Must run before LookAhead or Scan; Parser.Parse calls it at the start of every parse.
        /// </summary>
        public void Init(string text)
        {
            input = text;
            pos = 0;
            Skipped = new List<Token>();
        }

        public int StartPos
        {
            get { return pos; }
        }

        /// <summary>
        /// The longest match among the expected types (the first listed wins a tie), or an
        /// _UNDETERMINED_ token holding the rest of the input.
        /// </summary>
        public Token LookAhead(params TokenType[] expected)
        {
            // The skipped whitespace is thrown away and pos stays put, so repeated lookaheads are
            // harmless; Scan later finds the same whitespace again.
            List<Token> skipped;
            return Next(expected, out skipped);
        }

        public Token Scan(params TokenType[] expected)
        {
            var tok = Next(expected, out Skipped);
            // pos moves past the leading whitespace and the token. Example: "1 ~2" scans NUMBER
            // "1" (pos 1). Scanning EOF then skips " " and finds no match at 2. It returns
            // _UNDETERMINED_ "~2" (StartPos 2, Length 2) and pos becomes 4.
            pos = tok.StartPos + tok.Length;
            return tok;
        }

        private Token Next(TokenType[] expected, out List<Token> skipped)
        {
            skipped = new List<Token>();
            int start = pos;
            // \s+ takes the whole whitespace run, so at most one WHITESPACE token precedes any
            // token.
            var ws = Patterns[TokenType.WHITESPACE].Match(input, start);
            if (ws.Success)
            {
                skipped.Add(new Token { Type = TokenType.WHITESPACE, Text = ws.Value, StartPos = start, Length = ws.Length });
                start += ws.Length;
            }

            // Starting bestLength at -1 lets the zero-length EOF match win over this fallback.
            var best = new Token { Type = TokenType._UNDETERMINED_, Text = input.Substring(start), StartPos = start, Length = input.Length - start };
            int bestLength = -1;
            foreach (var type in expected)
            {
                var m = Patterns[type].Match(input, start);
                // Strict > means the type listed first wins a tie. Examples: "A1" matches
                // CELLADDRESS and KEYWORD with length 2, and CELLADDRESS wins. "A1B" gives KEYWORD
                // length 3 against CELLADDRESS 2, so KEYWORD wins.
                if (m.Success && m.Length > bestLength)
                {
                    bestLength = m.Length;
                    best = new Token { Type = type, Text = m.Value, StartPos = start, Length = m.Length };
                }
            }
            return best;
        }
    }

    public class Parser
    {
        /// <summary>
        /// The order decides ties. CELLADDRESS comes before NAMEDRANGE, so "Sheet1!A1" (length 9
        /// for both) is a cell address. BOOLEAN comes before KEYWORD, so "TRUE" is a boolean.
        /// </summary>
        private static readonly TokenType[] OperandFirst =
        {
            TokenType.FUNCTIONNAME, TokenType.BRACKETOPEN, TokenType.CELLADDRESS, TokenType.BOOLEAN, TokenType.ERROR,
            TokenType.NUMBER, TokenType.NAMEDRANGE, TokenType.KEYWORD, TokenType.STRING, TokenType.ARRAY
        };
        /// <summary>
        /// OPERATOR leads the list, so an expression may begin with an operator, as in "-1", which
        /// has no sign inside NUMBER.
        /// </summary>
        private static readonly TokenType[] ExpressionFirst = new[] { TokenType.OPERATOR }.Concat(OperandFirst).ToArray();

        private readonly Scanner scanner;
        private ParseTree tree;

        public Parser(Scanner scanner)
        {
            this.scanner = scanner;
        }

        /// <summary>
        /// Tree and scanner are reset here, so a Parser can parse strings one after another. Empty
        /// input gives Start with a single zero-length EOF node and no errors.
        /// </summary>
        public ParseTree Parse(string input)
        {
            tree = new ParseTree();
            scanner.Init(input);
            var start = NonTerminal(tree, TokenType.Start);
            if (StartsExpression())
                ParseExpression(start);
            Terminal(start, TokenType.EOF);
            return tree;
        }

        /// <summary>
        /// True when an operator or any operand can be scanned next; COMMA and BRACKETCLOSE end an
        /// expression.
        /// </summary>
        private bool StartsExpression()
        {
            return scanner.LookAhead(ExpressionFirst).Type != TokenType._UNDETERMINED_;
        }

        private ParseNode NonTerminal(ParseNode parent, TokenType type)
        {
            // Non-terminals start with zero length at the current position.
            var node = parent.CreateNode(new Token { Type = type, Text = string.Empty, StartPos = scanner.StartPos }, type.ToString());
            parent.Nodes.Add(node);
            return node;
        }

        private void Terminal(ParseNode parent, params TokenType[] expected)
        {
            var tok = scanner.Scan(expected);
            // Whitespace nodes are added before the token as siblings under the same parent, so
            // concatenating terminal texts rebuilds the input.
            foreach (var ws in scanner.Skipped)
                parent.Nodes.Add(parent.CreateNode(ws, ws.Text));
            if (tok.Type == TokenType._UNDETERMINED_)
            {
                // The error keeps the token's StartPos and Length. The node is still added below,
                // so even bad text stays in the tree.
                tree.Errors.Add(new ParseError(string.Format("Unexpected token '{0}' found. Expected {1}", tok.Text, string.Join(" or ", expected)),
                    0x1001, 0, tok.StartPos, tok.StartPos, tok.Length));
            }
            parent.Nodes.Add(parent.CreateNode(tok, tok.Text));
        }

        private void ParseExpression(ParseNode parent)
        {
            var node = NonTerminal(parent, TokenType.Expression);
            // afterOperand forbids two operands in a row. In "A1 B1" the loop stops before B1, and
            // at top level " B1" becomes EOF's error. Operators may repeat: "1--2" gives two
            // OPERATOR nodes.
            bool afterOperand = false;
            while (true)
            {
                var type = scanner.LookAhead(ExpressionFirst).Type;
                if (type == TokenType.OPERATOR)
                {
                    Terminal(node, TokenType.OPERATOR);
                    afterOperand = false;
                }
                else if (type != TokenType._UNDETERMINED_ && !afterOperand)
                {
                    ParseOperand(node);
                    afterOperand = true;
                }
                else
                {
                    break;
                }
            }
        }

        private void ParseOperand(ParseNode parent)
        {
            var node = NonTerminal(parent, TokenType.Operand);
            // This is only reached after ExpressionFirst found a non-operator, so the type here is
            // an operand type and the default case never scans _UNDETERMINED_.
            var type = scanner.LookAhead(OperandFirst).Type;
            switch (type)
            {
                case TokenType.FUNCTIONNAME:
                    ParseFunction(node);
                    break;
                case TokenType.BRACKETOPEN:
                    ParseParenthesizedExpression(node);
                    break;
                case TokenType.STRING:
                case TokenType.ARRAY:
                    Terminal(NonTerminal(node, TokenType.Literal), type);
                    break;
                default:
                    Terminal(NonTerminal(node, TokenType.SimpleOperand), type);
                    break;
            }
        }

        /// <summary>
        /// Each argument's Expression and each COMMA are direct children of the Function node, and
        /// an argument may be empty. Example: "SUM(1,,2)" yields Expression, COMMA, COMMA,
        /// Expression between the brackets.
        /// </summary>
        private void ParseFunction(ParseNode parent)
        {
            var node = NonTerminal(parent, TokenType.Function);
            Terminal(node, TokenType.FUNCTIONNAME);
            Terminal(node, TokenType.BRACKETOPEN);
            // "F()" skips the argument loop entirely, leaving no Expression child.
            if (scanner.LookAhead(TokenType.BRACKETCLOSE).Type != TokenType.BRACKETCLOSE)
            {
                while (true)
                {
                    if (StartsExpression())
                        ParseExpression(node);
                    if (scanner.LookAhead(TokenType.COMMA).Type != TokenType.COMMA)
                        break;
                    Terminal(node, TokenType.COMMA);
                }
            }
            // With the ")" missing, as in "SUM(1", this scans an empty _UNDETERMINED_ token at the
            // end and records an error; EOF then still matches.
            Terminal(node, TokenType.BRACKETCLOSE);
        }

        /// <summary>
        /// "()" is accepted as a ParenthesizedExpression with no Expression inside.
        /// </summary>
        private void ParseParenthesizedExpression(ParseNode parent)
        {
            var node = NonTerminal(parent, TokenType.ParenthesizedExpression);
            Terminal(node, TokenType.BRACKETOPEN);
            if (StartsExpression())
                ParseExpression(node);
            Terminal(node, TokenType.BRACKETCLOSE);
        }
    }
}
