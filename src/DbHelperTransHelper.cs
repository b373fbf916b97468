using System;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace LANBERIO
{
    /// <summary>
    /// DbHelperTrans的摘要说明。（构造函数中开启Trans，析构函数中结束Trans）
    /// </summary>
    public sealed partial class DbHelperTransHelper : IDisposable
    {
        /// <summary>
        /// 数据库操作对象
        /// </summary>
        private DbHelper m_dbHelper;
        /// <summary>
        /// 是否采用提交（否则采用回滚）
        /// </summary>
        private bool m_bUseCommit;
        /// <summary>
        /// 顺便一提，当调用外部commit()后，需要把dispose中的结束对象禁用
        /// </summary>
        private bool m_bDisposeNeednotTreat;

        /// <summary>
        /// 数据库操作对象
        /// </summary>
        public DbHelper DbHelper
        {
            get { return m_dbHelper; }
        }
        /// <summary>
        /// 是否采用提交（否则采用回滚）
        /// </summary>
        public bool UseCommit
        {
            get { return m_bUseCommit; }
            set { m_bUseCommit = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbHelper">数据库操作对象</param>
        public DbHelperTransHelper(DbHelper dbHelper)
        {
            // Without an explicit choice the scope rolls back on Dispose, so work is kept only if
            // UseCommit is set to true.
            Initial(dbHelper, false);
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dbHelper">数据库操作对象</param>
        /// <param name="bUseCommit">是否采用提交（否则采用回滚）</param>
        public DbHelperTransHelper(DbHelper dbHelper, bool bUseCommit)
        {
            Initial(dbHelper, bUseCommit);
        }

        /// <summary>
        /// 交易属性
        /// </summary>
        public OleDbTransaction OleDbTransaction
        {
            // Returns null when the helper is not OLE DB or no transaction is open.
            get { return m_dbHelper.Transaction as OleDbTransaction; }
        }

        /// <summary>
        /// 交易属性
        /// </summary>
        public SqlTransaction SqlTransaction
        {
            get { return m_dbHelper.Transaction as SqlTransaction; }
        }

        private void Dispose(bool disposing)
        {
            if (!m_bDisposeNeednotTreat)
            {
                DbHelper db = m_dbHelper;

                if (db != null)
                {
                    if (m_bUseCommit)
                    {
                        db.Commit();
                    }
                    else
                    {
                        db.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// 表示资源释放
        /// </summary>
        public void Dispose()
        {
            // Dispose ends the transaction either way: commit when UseCommit is true, otherwise
            // rollback.
            if (!m_bDisposeNeednotTreat)
            {
                DbHelper db = m_dbHelper;

                if (db != null)
                {
                    if (m_bUseCommit)
                    {
                        db.Commit();
                    }
                    else
                    {
                        db.Rollback();
                    }
                }
            }

            // No finalizer is declared, so this has no further effect on collection.
            GC.SuppressFinalize(this);
        }
    }
}
