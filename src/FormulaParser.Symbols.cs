/*
 * Character rules for splitting a formula and the step that closes a token: CheckLast turns the
 * gathered text into a number, function or variable Symbol on m_asArray and empties the buffer
 * through ref. The index helpers pick where a result lives, column 0 for decimals and 1 for
 * strings.
 */
using System.Globalization;

namespace LANBERIO
{
    public partial class FormulaParser
    {
        private sealed partial class Symbol
        {
            /// <summary>
            /// 数字转为公式中的文字（负数加括号）
            /// </summary>
            public static string Decimal2String(decimal dValue)
            {
                // Invariant culture always writes '.' as the decimal point; negatives are
                // bracketed, so -1.5 gives (-1.5) and 2 gives 2.
                string str = dValue.ToString(CultureInfo.InvariantCulture);

                return dValue < 0 ? "(" + str + ")" : str;
            }
        }

        /// <summary>
        /// 公式中不允许的字符：列引用、字符串和日期的界定符
        /// </summary>
        private static readonly char[] m_achIllegalChars = { '[', ']', '`', '\'', '"', '#' };
        private static char[] IllegalChars
        {
            get { return m_achIllegalChars; }
        }

        /// <summary>
        /// 计算结果所在的行
        /// </summary>
        private static int GetValueRowIndex()
        {
            return 0;
        }

        /// <summary>
        /// 计算用的列：0为decimal列，1为字符串列
        /// </summary>
        private static int GetValueColumnIndex(bool bString)
        {
            return bString ? 1 : 0;
        }

        /// <summary>
        /// 字符类型：1为括号，2为操作符（包括IIF参数的逗号），0为其它
        /// </summary>
        private static int GetCharClassIndex(char ch)
        {
            if ("()".IndexOf(ch) != -1)
            {
                return 1;
            }

            return "+-*/%<>=,".IndexOf(ch) != -1 ? 2 : 0;
        }

        /// <summary>
        /// 把收集的文字转为值、函数或变量符号，并清空
        /// </summary>
        private void CheckLast(ref string strTemp)
        {
            if (strTemp.Length > 0)
            {
                decimal dValue;
                // AllowDecimalPoint admits no sign, exponent or surrounding space, so only text
                // like 12 or 0.5 becomes a number, while 1e3 becomes a name.
                if (decimal.TryParse(strTemp, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dValue))
                {
                    m_asArray.Add(new Symbol(dValue));
                }
                else
                {
                    // Upper-casing is only for the function lookup; the symbol keeps the text as
                    // written.
                    m_asArray.Add(new Symbol(strTemp, FunctionArray.Contains(strTemp.ToUpper()) ? TypeEnum.Function : TypeEnum.Variable));
                }
                strTemp = "";
            }
        }
    }
}
