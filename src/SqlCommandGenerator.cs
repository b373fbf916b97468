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
		/// Supplies the SqlClient command object for the insert, update, delete and identity
		/// commands.
		/// </summary>
		public override DbCommand CreateCommand()
		{
			return new System.Data.SqlClient.SqlCommand();
		

		}
	}
}
