using System.Data.Common;
using System.Data.OleDb;

namespace LANBERIO
{
    /// <summary>
    /// 提供OLE DB接口的数据库实现
    /// </summary>
    public sealed class OleDbHelper : DbHelper
    {
        #region 构造函数及析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="connection">连接字符</param>
        public OleDbHelper(string strLinkStr)
            : base(strLinkStr)
        {
        }

        /// <summary>
        /// 构造函数2
        /// </summary>
        /// <param name="connection">连接对象</param>
        public OleDbHelper(OleDbConnection con)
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
            return new OleDbConnection(strLinkStr);
        }
        /// <summary>
        /// 获取命令
        /// </summary>
        /// <param name="sql"> SQL语法</param>
        /// <returns>Command对象</returns>
        public sealed override DbCommand GetCommand(string strSQL)
        {
            // Every command is bound to the current transaction, which is null when none is open.
            return new OleDbCommand(
                strSQL,
                Connection,
                Transaction);
        }
        /// <summary>
        /// 创建OleDbDataAdapter对象
        /// </summary>
        public sealed override DbDataAdapter GetDataAdapter(string strSQL)
        {
            // The cast holds because GetCommand here always returns an OleDbCommand.
            return new OleDbDataAdapter((OleDbCommand)GetCommand(strSQL));
        }
        #endregion

        #region 属性
        /// <summary>
        /// 数据连接
        /// </summary>
        public new OleDbConnection Connection
        {
            // Casts the base connection; a connection of another type assigned through the base
            // class makes this throw.
            get { return (OleDbConnection)base.Connection; }

            set { base.Connection = value; }
        }
        /// <summary>
        /// 交易属性
        /// </summary>
        public new OleDbTransaction Transaction
        {
            get { return (OleDbTransaction)base.Transaction; }
        }
        #endregion
    }
}
