using System.Data;

namespace LANBERIO
{
    /// <summary>
    /// 可用于ComboBox的数据
    /// </summary>
    public class DataRowData
    {
        /// <summary>
        /// 缺省构造函数
        /// </summary>
        public DataRowData(DataRow dr, string strDisplayField)
        {
            m_dr = dr;
            m_strDisplayField = strDisplayField;
        }

        /// <summary>
        /// 复写ToString函数
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Throws if the field value is not a string, including DBNull, so the display field
            // must hold non-null text.
            return (string)m_dr[m_strDisplayField];
        }

        /// <summary>
        /// 数据行对象
        /// </summary>
        private DataRow m_dr;
        /// <summary>
        /// 数据显示字段
        /// </summary>
        private string m_strDisplayField;

        /// <summary>
        /// 数据行对象
        /// </summary>
        public DataRow DataRow
        {
            get { return m_dr; }
            set { m_dr = value; }
        }
        /// <summary>
        /// 数据显示字段
        /// </summary>
        public string DisplayField
        {
            get { return m_strDisplayField; }
            set { m_strDisplayField = value; }
        }

    }
}
