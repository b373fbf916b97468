using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

namespace LANBERIO
{
    /// <summary>
    /// DbHelper的摘要说明。
    /// </summary>
    public abstract partial class DbHelper : IDisposable
    {
        /// <summary>
        /// 连接
        /// </summary>
        private DbConnection m_con;
        /// <summary>
        /// 是否需要对连接对象进行消除
        /// </summary>
        private bool m_bNeedDispose;
        /// <summary>
        /// 事务处理
        /// </summary>
        private DbTransaction m_trans;

        #region 创建连接，SQL指令
        /// <summary>
        /// 创建连接
        /// </summary>
        public abstract DbConnection CreateConnection(string strLinkStr);
        /// <summary>
        /// 创建Command对象
        /// </summary>
        public abstract DbCommand GetCommand(string strSQL);
        /// <summary>
        /// 创建DataAdapter对象
        /// </summary>
        public abstract DbDataAdapter GetDataAdapter(string strSQL);
        #endregion

        #region 关闭资源
        /// <summary>
        /// 表示资源释放
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The transaction is released before the connection so it never outlives the
            // connection it was opened on.
            if (m_trans != null)
            {
                m_trans.Dispose();
                m_trans = null;
            }

            // Only a connection this helper is responsible for is disposed; one supplied through
            // the Connection setter is left to its owner.
            if (m_bNeedDispose)
            {
                DbConnection con = m_con;
                if (con != null)
                {
                    con.Dispose();
                    m_con = null;
                    // Cleared so a second Dispose call does nothing.
                    m_bNeedDispose = false;
                }
            }
        }

        /// <summary>
        /// 表示资源释放
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 事务处理
        /// </summary>
        public DbTransaction Transaction
        {
            get { return m_trans; }
        }

        /// <summary>
        /// 数据连接
        /// </summary>
        public DbConnection Connection
        {
            get { return m_con; }
            set
            {
                // Assigning a connection hands ownership to the caller, so this helper will not
                // dispose it.
                m_con = value;
                m_bNeedDispose = false;
            }
        }

        /// <summary>
        /// 是否需要消除连接
        /// </summary>
        public bool NeedDispose
        {
            get { return m_bNeedDispose; }
            set { m_bNeedDispose = value; }
        }
        #endregion

        #region 查询
        /// <summary>
        /// 查询存DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataTable(string strSQL)
        {
            DataTable dt = new DataTable();
            // Fill appends to whatever rows the table already holds; pass a fresh table to get
            // only this result.
            GetDataTable(dt, strSQL);

            return dt;
        }
        /// <summary>
        /// 查询存放数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="strSQL"></param>
        public void GetDataTable(DataTable dt, string strSQL)
        {
            DbDataAdapter da = null;

            try
            {
                da = GetDataAdapter(strSQL);
                da.Fill(dt);
            }
            finally
            {
                if (da != null)
                {
                    da.Dispose();
                }
            }
        }
        /// <summary>
        /// 查询返回首行首列
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <returns>第一行第一列</returns>
        public object ExecuteScalar(string strSQL)
        {
            DbCommand comm = GetCommand(strSQL);
            object obj;
            try
            {
                obj = comm.ExecuteScalar();
            }
            finally
            {
                comm.Dispose();
            }

            return obj;
        }

        /// <summary>
        /// 执行非查询数据（SQL）返回受影响的行数
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <returns>执行的行数</returns>
        public int ExecuteNonQuery(string strSQL)
        {
            DbCommand comm = GetCommand(strSQL);
            int nResult;
            try
            {
                nResult = comm.ExecuteNonQuery();
            }
            finally
            {
                comm.Dispose();
            }

            return nResult;
        }

        /// <summary>
        /// 执行对象查询，返回IDataReader对象
        /// </summary>
        /// <param name="strSQL">查询语法</param>
        /// <returns></returns>
        public DbDataReader ExecuteReader(string strSQL)
        {
            DbCommand comm = GetCommand(strSQL);
            DbDataReader dr;
            try
            {
                dr = comm.ExecuteReader();
            }
            finally
            {
                // The command is disposed right away while the reader stays open on the
                // connection; the caller must close the reader.
                comm.Dispose();
            }

            return dr;
        }
        #endregion

        #region 事务
        /// <summary>
        /// 数据库是否已开启交易
        /// </summary>
        public bool IsHasTrans
        {
            get { return m_trans != null; }
        }

        /// <summary>
        /// 交易确认
        /// </summary>
        public void Commit()
        {
            // Calling Commit or Rollback without an open transaction asserts in debug builds and
            // is a silent no-op otherwise.
            Debug.Assert(m_trans != null);

            if (m_trans != null)
            {
                m_trans.Commit();
                // Cleared after committing so IsHasTrans turns false and later commands run
                // without a transaction.
                m_trans = null;
            }
        }

        /// <summary>
        /// 交易取消
        /// </summary>
        public void Rollback()
        {
            Debug.Assert(m_trans != null);

            if (m_trans != null)
            {
                m_trans.Rollback();
                m_trans = null;
            }
        }
        #endregion
    }
}
