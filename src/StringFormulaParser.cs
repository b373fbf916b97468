using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;

namespace LANBERIO
{
    /// <summary>
    /// 字符串表达式解析器
    /// </summary>
    public sealed partial class StringFormulaParser
    {
        private StringBuilder m_sb;
        private SortedList<string, object> m_map;

        private void Initial()
        {
            m_sb = new StringBuilder();
            m_map = new SortedList<string, object>();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public StringFormulaParser(string strFormula)
        {
            m_sb = new StringBuilder();
            m_map = new SortedList<string, object>();
            m_sb.Append(strFormula);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public StringFormulaParser()
        {
            m_sb = new StringBuilder();
            m_map = new SortedList<string, object>();
        }

        /// <summary>
        /// 变量
        /// </summary>
        public List<string> Variables
        {
            get { return new List<string>(m_map.Keys); }
        }

        /// <summary>
        /// 变量
        /// </summary>
        public object this[string strVar]
        {
            // Setting a name again replaces its value; keys stay sorted, so Variables lists them
            // in sorted order.
            set { m_map[strVar] = value; }
        }

        /// <summary>
        /// 公式
        /// </summary>
        public string Formula
        {
            get { return m_sb.ToString(); }
        }

        /// <summary>
        /// 计算结果，以字符串形式输出
        /// </summary>
        public string CalculateString()
        {
            // The cast throws if the string evaluation yields DBNull or a non-string value.
            return (string)Calculate(true);
        }

        /// <summary>
        /// 计算结果，以decimal形式输出
        /// </summary>
        public decimal CalculateDecimal()
        {
            // The cast throws if the decimal evaluation yields DBNull.
            return (decimal)Calculate(false);
        }

        static Regex m_rToken = null;
    }
}
