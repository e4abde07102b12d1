namespace Talrotro.Util.ExcelFormulaParser4.Enumerations
{
    /// <summary>
    /// The markers MarkerFinder finds. The first six index ActionResolver's tables (current 0..4,
    /// next 0..5), so their order is fixed.
    /// </summary>
    public enum MarkerTypeEnum
    {
        Operator,
        Delimiter,
        OpenParenthesis,
        FunctionOpen,
        CloseParenthesis,
        None,
        Quote,
        OpenBracket,
        OpenBrace,
        CloseBracket,
        CloseBrace
    }
}
