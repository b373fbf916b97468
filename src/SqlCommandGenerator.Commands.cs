/*
 * Builds insert, update and delete commands from BuildCommand with each matching row state and
 * true as the second argument.
 */
using System.Data;

namespace LANBERIO
{
	public partial class SqlCommandGenerator
	{
		public override void CreateInsertCommand()
		{
			InsertCommand = BuildCommand(DataRowState.Added,true);
		}
		public override void CreateUpdateCommand()
		{
			UpdateCommand = BuildCommand(DataRowState.Modified,true);
		}
		public override void CreateDeleteCommand()
		{
			DeleteCommand = BuildCommand(DataRowState.Deleted,true);
		}
	}
}
