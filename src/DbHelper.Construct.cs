/*
 * Sets up the helper's one connection, either opened here from a connection string and then owned
 * by this object, or taken from the caller and left for the caller to close; BeginTransaction
 * starts a transaction on it and keeps it in m_trans.
 */
using System.Data.Common;

namespace LANBERIO
{
    public abstract partial class DbHelper
    {
        #region 构造函数
        /// <summary>
        /// 构造函数：按连接字符创建并打开连接，由本对象负责消除
        /// </summary>
        /// <param name="strLinkStr">连接字符</param>
        protected DbHelper(string strLinkStr)
        {
            m_con = CreateConnection(strLinkStr);
            m_con.Open();
            m_bNeedDispose = true;
        }

        /// <summary>
        /// 构造函数：使用外部连接，不负责消除
        /// </summary>
        /// <param name="con">连接对象</param>
        protected DbHelper(DbConnection con)
        {
            Connection = con;
        }
        #endregion

        #region 事务
        /// <summary>
        /// 开启交易，之后的命令都在此交易中执行
        /// </summary>
        public void BeginTransaction()
        {
            m_trans = m_con.BeginTransaction();
        }
        #endregion
    }
}
