/*
 * Checks FormulaParser through a subclass that reads variable values from a dictionary, and
 * StringFormulaParser: parsing full-width operators and IIF, listing variables in first-seen
 * order, recalculating after values change, reporting bad input, and writing string variables as
 * literals.
 */
using System.Collections.Generic;
using LANBERIO;
using Xunit;

public class FormulaTests
{
    /// <summary>
    /// A parser whose variables take their values from a table, as a program's subclass does.
    /// </summary>
    private sealed class TableFormulaParser : FormulaParser
    {
        public readonly Dictionary<string, decimal> Values = new Dictionary<string, decimal>();

        public TableFormulaParser(string strFormula) : base(strFormula)
        {
        }

        protected override decimal GetVariantValue(string strVariant)
        {
            // Values are looked up on each Calculate, so changing the dictionary changes the next
            // result; a missing name throws KeyNotFoundException.
            return Values[strVariant];
        }
    }

    [Fact]
    public void ComputesFullWidthFormulaWithIifAndVariables()
    {
        TableFormulaParser parser = new TableFormulaParser("IIF(单价 ＞＝ 10, 单价 ＊ 数量, -折扣) ／ 2 + 单价");
        parser.Values["单价"] = 12.5m;
        parser.Values["数量"] = 4m;
        parser.Values["折扣"] = -3m;

        Assert.True(parser.Parse(), parser.ErrorMsg);
        Assert.Equal(new List<string> { "单价", "数量", "折扣" }, parser.Variables);
        // 12.5 is at least 10, so IIF gives 12.5 × 4 = 50, halved to 25, plus 12.5.
        Assert.Equal(25m + 12.5m, parser.Calculate());

        parser.Values["单价"] = 2m;
        // Now the condition fails: -(-3) = 3, halved to 1.5, plus 2, with no second Parse.
        Assert.Equal(1.5m + 2m, parser.Calculate());

        // The base class parses with no variable values given.
        FormulaParser plain = new FormulaParser("单价／数量");
        Assert.True(plain.Parse(), plain.ErrorMsg);
    }

    [Theory]
    [InlineData("", "公式为空")]
    [InlineData("a+[b]", "公式中有非法字符:[")]
    [InlineData("a+'x'", "公式中有非法字符:'")]
    public void ParseReportsBadFormula(string strFormula, string strMessage)
    {
        TableFormulaParser parser = new TableFormulaParser(strFormula);

        Assert.False(parser.Parse());
        Assert.Equal(strMessage, parser.ErrorMsg);
    }

    [Fact]
    public void StringParserWritesVariablesAsLiterals()
    {
        StringFormulaParser parser = new StringFormulaParser("名 + '名' + IIF(数 > 1, '多', '少')");
        // The apostrophe must not end the literal written for the value, so O'Neil comes out
        // whole.
        parser["名"] = "O'Neil";
        parser["数"] = 2m;
        Assert.Equal("O'Neil名多", parser.CalculateString());

        StringFormulaParser decimalParser = new StringFormulaParser("价 * 量 - 1.5");
        decimalParser["价"] = -2.5m;
        // An int is accepted: -2.5 × 3 - 1.5 = -9.
        decimalParser["量"] = 3;
        Assert.Equal(-9m, decimalParser.CalculateDecimal());
    }
}
