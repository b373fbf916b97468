using System.Data;
using System.Data.OleDb;

namespace LANBERIO
{
	public partial class OleDbCommandGenerator:CommandGenerator
	{
		public OleDbCommandGenerator(DataTable dtTable):base(dtTable)
		{
		}
		public OleDbCommandGenerator(DataTable dtTable,string strTableName):base(dtTable,strTableName)
		{
			
		}


		/// <summary>
		/// Supplies the OLE DB command object for the insert, update, delete and identity
		/// commands.
		/// </summary>
		public override System.Data.Common.DbCommand CreateCommand()
		{
			return new OleDbCommand();
		

		}
	}
}
