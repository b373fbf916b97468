/*
 * Evaluates Formula by swapping every name found in m_map for its value, then passing the text to
 * FormulaParser, which returns a decimal or string result according to bString.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace LANBERIO
{
    public sealed partial class StringFormulaParser
    {
        /// <summary>
        /// 把变量值写入公式后计算
        /// </summary>
        private object Calculate(bool bString)
        {
            if (m_rToken == null)
            {
                // A quoted literal is matched whole, so names inside it are left alone.
                m_rToken = new Regex(@"'(?:[^']|'')*'|[^'\s()+\-*/%<>=,]+");
            }
            string strFormula = m_rToken.Replace(Formula, delegate (Match m)
            {
                object value;
                if (!m_map.TryGetValue(m.Value, out value))
                {
                    return m.Value;
                }
                string str = value as string;

                // Strings are quoted with inner quotes doubled, so it's gives 'it''s'; other
                // values are written in invariant culture and bracketed, so -3 gives (-3).
                return str != null
                    ? "'" + str.Replace("'", "''") + "'"
                    : "(" + System.Convert.ToString(value, CultureInfo.InvariantCulture) + ")";
            });
            FormulaParser.SetColumnExpression(strFormula, bString);

            return FormulaParser.GetValue(bString);
        }
    }
}
