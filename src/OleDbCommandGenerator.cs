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
		/// Supplies the OLE DB command used for the identity query; the subclasses that build the
		/// other commands are not shown here.
		/// </summary>
		public override System.Data.Common.DbCommand CreateCommand()
		{
			return new System.Data.OleDb.OleDbCommand();
		

		}
	}
}
