/*
 * Contracts for an expression tree in which every member knows its containing IContainer and its
 * text and can parse its own interior. Containers hold an ordered member list and a WellFormed
 * flag, with unrecognised pieces added through AddUnknown. Functions and simple operands also
 * expose ParseText. The factory creates any member type from its type argument alone.
 */
using System.Collections.Generic;
using Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Implementations;

namespace Talrotro.Util.ExcelFormulaParser4.ExpressionTree.Interfaces
{
    public interface IBaseExpressionTreeMember
    {
        IContainer Parent { get; set; }
        string Text { get; set; }
        void ParseInterior();
    }

    public interface IOperand : IBaseExpressionTreeMember
    {
    }

    public interface IContainer : IOperand
    {
        bool WellFormed { get; set; }
        List<IBaseExpressionTreeMember> OpMembers { get; set; }
        void Add(IBaseExpressionTreeMember member);
        void AddUnknown(IUnknown member);
    }

    public interface IExcelExpression : IContainer
    {
        /// <summary>
        /// Returns the concrete ExcelExpression type, which ties this interface to the
        /// implementations namespace.
        /// </summary>
        ExcelExpression TrimStart();
    }

    public interface IParenthesizedExcelExpression : IExcelExpression
    {
    }

    public interface IFunction : IContainer
    {
        void ParseText();
    }

    public interface ISimpleOperand : IOperand
    {
        void ParseText();
    }

    /// <summary>
    /// A marker interface that, unlike the others, does not extend IBaseExpressionTreeMember.
    /// </summary>
    public interface ISimpleOperandValue
    {
    }

    public interface IUnknown : ISimpleOperand
    {
    }

    public interface IReference : ISimpleOperand
    {
    }

    public interface ILiteral<T> : ISimpleOperand
    {
    }

    public interface IOperator : IBaseExpressionTreeMember
    {
    }

    public interface IDelimiter : IBaseExpressionTreeMember
    {
    }

    public interface ICloseContainer : IBaseExpressionTreeMember
    {
    }

    public interface IExpressionTreeFactory
    {
        /// <summary>
        /// Create takes no arguments, so Parent and Text are assigned afterwards through their
        /// setters.
        /// </summary>
        T Create<T>();
    }
}
