/*
 * Runs a command once for one DataRow: the connection and transaction are set first, then every
 * parameter takes the row's value from its SourceColumn at its SourceVersion, so one row can feed
 * both original and current values.
 */
using System.Data;
using System.Data.Common;

namespace LANBERIO
{
    /// <summary>
    /// 按DataRow执行命令的扩展方法
    /// </summary>
    public static class DbCommandExtension
    {
        /// <summary>
        /// 设置连接和交易，按参数的源字段和版本取DataRow的值，执行命令并返回受影响的行数
        /// </summary>
        public static int Execute(this DbCommand cmd, DataRow dr, DbConnection con, DbTransaction trans)
        {
            cmd.Connection = con;
            cmd.Transaction = trans;
            foreach (DbParameter p in cmd.Parameters)
            {
                p.Value = dr[p.SourceColumn, p.SourceVersion];
            }

            return cmd.ExecuteNonQuery();
        }
    }
}
