using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace LANBERIO
{
    /// <summary>
    /// 公式解析器
    /// </summary>
    public partial class FormulaParser
    {
        /// <summary>
        /// 符号类型
        /// </summary>
        private enum TypeEnum
        {
            /// <summary>
            /// 变量
            /// </summary>
            Variable,
            /// <summary>
            /// 值
            /// </summary>
            Value,
            /// <summary>
            /// 操作符
            /// </summary>
            Operator,
            /// <summary>
            /// 函数
            /// </summary>
            Function,
            /// <summary>
            /// 括号
            /// </summary>
            Bracket
        }
        /// <summary>
        /// 符号
        /// </summary>
        private sealed partial class Symbol
        {
            /// <summary>
            /// Symbol类型
            /// </summary>
            public TypeEnum m_eType;
            /// <summary>
            /// 字符串名字
            /// </summary>
            public string m_strName;
            /// <summary>
            /// 值数字
            /// </summary>
            public decimal m_dValue;

            /// <summary>
            /// 数字构造
            /// </summary>
            /// <param name="dValue"></param>
            public Symbol(decimal dValue)
            {
                // The name holds the text form so a value symbol can be written straight back into
                // the expression string.
                m_strName = Decimal2String(dValue);
                m_eType = TypeEnum.Value;
                m_dValue = dValue;
            }

            /// <summary>
            /// 符号构造
            /// </summary>
            /// <param name="strName"></param>
            /// <param name="eType"></param>
            public Symbol(string strName, TypeEnum eType)
            {
                m_strName = strName;
                m_eType = eType;

                m_dValue = 0;
            }
        }

        /// <summary>
        /// 计算用的数据表
        /// </summary>
        private static DataTable m_dt;

        /// <summary>
        /// 计算类
        /// </summary>
        static FormulaParser()
        {
            // One row with a decimal column and an untyped column lets DataColumn.Expression
            // evaluate numeric and string formulas.
            m_dt = new DataTable();
            m_dt.Columns.Add("0", typeof(decimal));
            m_dt.Columns.Add("1");
            // Expression columns compute per row, so exactly one row must exist to read a result.
            m_dt.Rows.Add(m_dt.NewRow());

            // The list is shared by all instances; functions added here apply to every parser.
            m_astrFunctionArray = new List<string>();
            m_astrFunctionArray.Add("IIF");
        }

        /// <summary>
        /// 静态计算结果
        /// </summary>
        private static decimal Value
        {
            get
            {
                return (decimal)m_dt.Rows[GetValueRowIndex()][GetValueColumnIndex(false)];
            }
        }
        /// <summary>
        /// 静态计算结果
        /// </summary>
        private static string ColumnExpression
        {
            set
            {
                m_dt.Columns[GetValueColumnIndex(false)].Expression = value;
            }
        }
        /// <summary>
        /// 静态计算结果
        /// </summary>
        internal static void SetColumnExpression(string value, bool bString)
        {
            m_dt.Columns[GetValueColumnIndex(bString)].Expression = value;
        }
        /// <summary>
        /// 静态计算结果
        /// </summary>
        internal static object GetValue(bool bString)
        {
            return m_dt.Rows[GetValueRowIndex()][GetValueColumnIndex(bString)];
        }

        private static List<string> m_astrFunctionArray;
        private static List<string> FunctionArray
        {
            get { return m_astrFunctionArray; }
        }

        /// <summary>
        /// 符号列表
        /// </summary>
        private List<Symbol> m_asArray;
        /// <summary>
        /// 公式
        /// </summary>
        private string m_strFormula;
        /// <summary>
        /// 错误信息
        /// </summary>
        private string m_strErrorMsg;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="strFormula"></param>
        public FormulaParser(string strFormula)
        {
            Initial();

            Formula = strFormula;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FormulaParser()
        {
            Initial();
        }
        private void Initial()
        {
            m_asArray = new List<Symbol>();

            m_strFormula = null;
            m_strErrorMsg = null;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg
        {
            get { return m_strErrorMsg; }
        }

        /// <summary>
        /// 公式
        /// </summary>
        public string Formula
        {
            get { return m_strFormula; }
            set
            {
                string strOld = m_strFormula;

                // Skips the normalising work when the new formula equals the stored one.
                if (!ReferenceEquals(strOld, value) && string.Compare(strOld, value) != 0)
                {
                    if (value != null)
                    {
                        const string strPercent = "%",
                            strEqual = "=",
                            strDoubleEqual = "==";

                        StringBuilder sb = new StringBuilder(value);
                        // Full-width symbols are turned into ASCII and C-style comparisons into
                        // the DataColumn syntax: "==" becomes "=" and "!=" becomes "<>". The
                        // repeated Replace catches "===" leftovers.
                        sb.Replace(" ", "")
                            .Replace("／", "/")
                            .Replace("＊", "*")
                            .Replace("＞", ">")
                            .Replace("＜", "<")
                            .Replace("！", "!")
                            .Replace("＝", strEqual)
                            .Replace(strDoubleEqual, strEqual)
                            .Replace(strDoubleEqual, strEqual)
                            .Replace("!=", "<>")
                            .Replace("％", strPercent)
                            .Replace(strPercent + strPercent, strPercent)
                            ;

                        value = sb.ToString();
                    }

                    strOld = m_strFormula;
                    // Compared again after normalising, because two differently written inputs can
                    // normalise to the same stored formula.
                    if (!ReferenceEquals(strOld, value) && string.Compare(strOld, value) != 0)
                    {
                        m_strFormula = value;
                        // A changed formula drops the parsed symbols and old error, so Parse must
                        // be called again before Variables or Contains report anything.
                        m_asArray.Clear();
                        m_strErrorMsg = null;
                    }
                }
            }
        }

        /// <summary>
        /// 获得变量列表
        /// </summary>
        public List<string> Variables
        {
            get
            {
                List<string> list = new List<string>();
                // Duplicates are skipped, so each variable appears once in the order it first
                // occurs.
                for (int i = 0; i < m_asArray.Count; ++i)
                {
                    Symbol symbol = m_asArray[i];

                    if (symbol.m_eType == TypeEnum.Variable && !list.Contains(symbol.m_strName))
                    {
                        list.Add(symbol.m_strName);
                    }
                }

                return list;
            }
        }
        /// <summary>
        /// 获得变量列表
        /// </summary>
        public bool Contains(string strVariant)
        {
            for (int i = 0; i < m_asArray.Count; ++i)
            {
                Symbol symbol = m_asArray[i];

                if (symbol.m_eType == TypeEnum.Variable && string.Compare(symbol.m_strName, strVariant) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 抛错
        /// </summary>
        /// <param name="strMsg"></param>
        protected void Throw(string strMsg)
        {
            throw new Exception(strMsg);
        }
        private string GetRealString(SortedList<string, decimal> mv)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_asArray.Count; ++i)
            {
                Symbol symbol = m_asArray[i];

                if (symbol.m_eType == TypeEnum.Variable)
                {
                    string strName = symbol.m_strName;

                    // Every variable in the formula needs a value; a missing one throws rather
                    // than defaulting to zero.
                    if (mv != null && mv.ContainsKey(strName))
                    {
                        decimal dValue = mv[strName];

                        sb.Append(Symbol.Decimal2String(dValue));
                    }
                    else
                    {
                        throw new Exception("找不到变量：" + strName);
                    }
                }
                else
                {
                    sb.Append(symbol.m_strName);
                }
            }

            return sb.ToString();
        }
        private int GetCharIndex(char ch)
        {
            return GetCharClassIndex(ch);
        }
        /// <summary>
        /// 解析
        /// </summary>
        public bool Parse()
        {
            string strTemp = null;
            bool bResult = false;

            // All failures, including empty formulas and bad characters, are caught and reported
            // through ErrorMsg with a false return instead of propagating.
            try
            {
                string strFormula = m_strFormula;
                if (strFormula != null && strFormula.Length > 0)
                {
                    int nIndex = m_strFormula.IndexOfAny(IllegalChars);
                    if (nIndex != -1)
                    {
                        Throw("公式中有非法字符:" + m_strFormula.Substring(nIndex, 1));
                    }

                    m_asArray.Clear();
                    strTemp = "";
                    for (int i = 0; i < m_strFormula.Length; ++i)
                    {
                        int nCharIndex = GetCharIndex(m_strFormula[i]);
                        switch (nCharIndex)
                        {
                            case 1:
                                //括号
                                {
                                    CheckLast(ref strTemp);
                                    m_asArray.Add(new Symbol(m_strFormula.Substring(i, 1), TypeEnum.Bracket));

                                    break;
                                }
                            case 2:
                                //操作符
                                {
                                    CheckLast(ref strTemp);
                                    m_asArray.Add(new Symbol(m_strFormula.Substring(i, 1), TypeEnum.Operator));

                                    break;
                                }
                            default:
                                {
                                    strTemp += m_strFormula.Substring(i, 1);

                                    break;
                                }
                        }
                    }

                    // Flushes the trailing run of plain characters, which no bracket or operator
                    // followed.
                    CheckLast(ref strTemp);

                    // Parsing also evaluates once, so a formula that tokenises but fails to
                    // compute still makes Parse return false.
                    Calculate();

                    bResult = true;
                }
                else
                {
                    Throw("公式为空");
                }
            }
            catch (Exception ex)
            {
                m_strErrorMsg = ex.Message;

                bResult = false;
            }

            return bResult;
        }
        /// <summary>
        /// 按变量值计算
        /// </summary>
        protected decimal Calculate(SortedList<string, decimal> mv)
        {
            string strFormula = GetRealString(mv);

            // Evaluation goes through a static table shared by all instances, so concurrent
            // parsers overwrite each other's expression.
            m_dt.Columns[GetValueColumnIndex(false)].Expression = strFormula;

            return (decimal)m_dt.Rows[GetValueRowIndex()][GetValueColumnIndex(false)];
        }

        /// <summary>
        /// 计算
        /// </summary>
        public decimal Calculate()
        {
            SortedList<string, decimal> mapVariantValue = new SortedList<string, decimal>();
            List<string> aVariant = Variables;
            for (int i = 0; i < aVariant.Count; ++i)
            {
                string strVariant = aVariant[i];

                // The base class gives every variable 1, so Parse can check a formula that
                // divides by a variable; subclasses supply real values by overriding GetVariantValue.
                decimal dValue = GetVariantValue(strVariant);

                mapVariantValue[strVariant] = dValue;
            }

            return Calculate(mapVariantValue);
        }

        /// <summary>
        /// 允许计算结果
        /// </summary>
        public decimal Result
        {
            // Reads whatever expression was last set on the shared table, which may come from a
            // different parser.
            get { return (decimal)m_dt.Rows[GetValueRowIndex()][GetValueColumnIndex(false)]; }
        }

        /// <summary>
        /// 获得变量值
        /// </summary>
        protected virtual decimal GetVariantValue(string strVariant)
        {
            return 1;
        }
    }
}
