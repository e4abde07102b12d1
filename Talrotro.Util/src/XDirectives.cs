/*
 * Holds the data types for a parse tree: ParseError records a message, code and location,
 * ParseErrors collects them, and ParseNode holds a token, its text, its parent and its children.
 * Eval dispatches on the node's token type to one virtual method per grammar rule, and tokens of
 * any other type evaluate to their own text. The base rule methods throw NotImplementedException,
 * except EvalStart, so a subclass overrides them to give the grammar meaning. GetValue lets such
 * an override evaluate the n-th child of a given token type.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace Talrotro.Util
{
    [Serializable]
    public class ParseError
    {
        private string message;
        private int code, line, col, pos, length;

        public int Code
        {
            get { return this.code; }
        }

        public int Line
        {
            get { return this.line; }
        }

        public int Column
        {
            get { return this.col; }
        }

        public int Position
        {
            get { return this.pos; }
        }

        public int Length
        {
            get { return this.length; }
        }

        public string Message
        {
            get { return this.message; }
        }

        public ParseError()
        {
        }

        /// <summary>
        /// node and node.Token must not be null. Line is always 0 here, and the token's StartPos is
        /// used for both column and position.
        /// </summary>
        public ParseError(string message, int code, ParseNode node)
            : this(message, code, 0, node.Token.StartPos, node.Token.StartPos, node.Token.Length)
        {
        }

        public ParseError(string message, int code,
          int line, int col, int pos, int length)
        {
            this.message = message;
            this.code = code;
            this.line = line;
            this.col = col;
            this.pos = pos;
            this.length = length;
        }
    }

    [Serializable]
    public class ParseErrors : List<ParseError>
    {
        public ParseErrors() { }
    }

    [Serializable]
    [XmlInclude(typeof(ParseTree))]
    public class ParseNode
    {
        protected List<ParseNode> _nodes;
        /// <summary>
        /// Left out of XML serialization so the child-to-parent back reference does not form a
        /// cycle. A deserialized node therefore has Parent null.
        /// </summary>
        [XmlIgnore]
        public ParseNode Parent;
        public Token Token;

        public ParseNode()
        {
            _nodes = new List<ParseNode>();
        }

        protected ParseNode(Token token, string text)
        {
            this.Token = token;
            this.Text = text;
            _nodes = new List<ParseNode>();
        }

        public List<ParseNode> Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// Also left out of XML serialization, so only Token and Nodes are written and Text is null
        /// after deserializing.
        /// </summary>
        [XmlIgnore]
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the new node's Parent but does not add it to Nodes. The caller must add it to keep
        /// the tree consistent.
        /// </summary>
        public virtual ParseNode CreateNode(Token token, string text)
        {
            return new ParseNode(token, text)
            {
                Parent = this
            };
        }

        /// <summary>
        /// Takes index by value, so the caller's variable is left unchanged.
        /// </summary>
        protected object GetValue(ParseTree tree, TokenType type, int index)
        {
            return this.GetValue(tree, type, ref index);
        }

        /// <summary>
        /// index is zero-based among the children of the given type and is decremented on each
        /// match. Example: with children typed [A, B, A], type A and index 1, the first A brings it
        /// to 0 and the second A to -1, so the second A is evaluated. A negative index, or no
        /// match, returns null.
        /// </summary>
        protected object GetValue(ParseTree tree, TokenType type, ref int index)
        {
            object result = null;

            if (index < 0)
                return result;

            foreach (ParseNode node in _nodes)
            {
                if (node.Token.Type == type)
                {
                    if (--index < 0)
                    {
                        result = node.Eval(tree);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// paramlist is passed unchanged to the rule method chosen below.
        /// </summary>
        internal object Eval(ParseTree tree, params object[] paramlist)
        {
            object result = null;

            switch (this.Token.Type)
            {
                case TokenType.Start:
                    result = this.EvalStart(tree, paramlist);
                    break;
                case TokenType.Expression:
                    result = this.EvalExpression(tree, paramlist);
                    break;
                case TokenType.Operand:
                    result = this.EvalOperand(tree, paramlist);
                    break;
                case TokenType.SimpleOperand:
                    result = this.EvalSimpleOperand(tree, paramlist);
                    break;
                case TokenType.Literal:
                    result = this.EvalLiteral(tree, paramlist);
                    break;
                case TokenType.Function:
                    result = this.EvalFunction(tree, paramlist);
                    break;
                case TokenType.ParenthesizedExpression:
                    result = this.EvalParenthesizedExpression(tree, paramlist);
                    break;
                default:
                    result = this.Token.Text;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Unlike the other rule methods, this one returns a message instead of throwing, so
        /// evaluating a tree with no semantics still produces a value.
        /// </summary>
        protected virtual object EvalStart(ParseTree tree, params object[] paramlist)
        {
            return "Could not interpret input; no semantics implemented.";
        }

        protected virtual object EvalExpression(ParseTree tree, params object[] paramlist)
        {
            throw new NotImplementedException();
        }

        protected virtual object EvalOperand(ParseTree tree, params object[] paramlist)
        {
            throw new NotImplementedException();
        }

        protected virtual object EvalSimpleOperand(ParseTree tree, params object[] paramlist)
        {
            throw new NotImplementedException();
        }

        protected virtual object EvalLiteral(ParseTree tree, params object[] paramlist)
        {
            throw new NotImplementedException();
        }

        protected virtual object EvalFunction(ParseTree tree, params object[] paramlist)
        {
            throw new NotImplementedException();
        }

        protected virtual object EvalParenthesizedExpression(ParseTree tree, params object[] paramlist)
        {
            throw new NotImplementedException();
        }
    }
}
