using System.Data;
using System.Data.Common;

namespace LANBERIO
{
	public partial class SqlCommandGenerator:CommandGenerator
	{
		public SqlCommandGenerator(DataTable dtTable):base(dtTable)
		{
		}
		public SqlCommandGenerator(DataTable dtTable,string strTableName):base(dtTable,strTableName)
		{
			
		}

		/// <summary>
		/// Supplies the SqlClient command used for the identity query, so the query runs against
		/// SQL Server.
		/// </summary>
		public override  System.Data.Common.DbCommand CreateCommand()
		{
			return new System.Data.SqlClient.SqlCommand();
		

		}
	}
}
