/*
 * Records the helper and whether the end of its use commits or rolls back, clears
 * m_bDisposeNeednotTreat, and only then begins the helper's transaction.
 */
namespace LANBERIO
{
    public sealed partial class DbHelperTransHelper
    {
        /// <summary>
        /// 初始化并开启交易
        /// </summary>
        /// <param name="dbHelper">数据库操作对象</param>
        /// <param name="bUseCommit">是否采用提交（否则采用回滚）</param>
        private void Initial(DbHelper dbHelper, bool bUseCommit)
        {
            m_dbHelper = dbHelper;
            m_bUseCommit = bUseCommit;
            m_bDisposeNeednotTreat = false;
            m_dbHelper.BeginTransaction();
        }
    }
}
