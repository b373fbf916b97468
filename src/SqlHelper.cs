using System.Data.Common;
using System.Data.SqlClient;

namespace LANBERIO
{
    /// <summary>
    /// 提供SQL Server 2000接口的数据库实现
    /// </summary>
    public sealed class SqlHelper : DbHelper
    {
        #region 构造函数及析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connection">连接字符</param>
        public SqlHelper(string strLinkStr)
            : base(strLinkStr)
        {
        }

        /// <summary>
        /// 构造函数2
        /// </summary>
        /// <param name="connection">连接对象</param>
        public SqlHelper(SqlConnection con)
            : base(con)
        {
        }
        #endregion

        #region 连接、命令和数据适配器
        /// <summary>
        /// 创建连接
        /// </summary>
        /// <returns>连接</returns>
        public sealed override DbConnection CreateConnection(string strLinkStr)
        {
            return new SqlConnection(strLinkStr);
        }

        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="sql"> SQL语法</param>
        /// <returns>Command对象</returns>
        public sealed override DbCommand GetCommand(string strSQL)
        {
            // Commands join the current transaction so they run inside any open scope; with none
            // open it is null.
            return new SqlCommand(
                strSQL,
                Connection,
                Transaction);
        }

        /// <summary>
        /// 创建Adapter对象
        /// </summary>
        public sealed override DbDataAdapter GetDataAdapter(string strSQL)
        {
            // The cast holds because GetCommand here always returns a SqlCommand.
            return new SqlDataAdapter((SqlCommand)GetCommand(strSQL));
        }
        #endregion

        #region 属性
        /// <summary>
        /// 数据连接
        /// </summary>
        public new SqlConnection Connection
        {
            // Casts the base connection; a non-SQL connection assigned through the base class
            // makes this throw.
            get { return (SqlConnection)base.Connection; }
            set { base.Connection = value; }
        }
        /// <summary>
        /// 交易属性
        /// </summary>
        public new SqlTransaction Transaction
        {
            get { return (SqlTransaction)base.Transaction; }
        }
        #endregion
    }
}
