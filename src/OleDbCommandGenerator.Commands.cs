/*
 * Builds insert, update and delete commands from BuildCommand with each matching row state and
 * false as the second argument, where SqlCommandGenerator passes true.
 */
using System.Data;

namespace LANBERIO
{
	public partial class OleDbCommandGenerator
	{
		public override void CreateInsertCommand()
		{
			InsertCommand = BuildCommand(DataRowState.Added,false);
		}
		public override void CreateUpdateCommand()
		{
			UpdateCommand = BuildCommand(DataRowState.Modified,false);
		}
		public override void CreateDeleteCommand()
		{
			DeleteCommand = BuildCommand(DataRowState.Deleted,false);
		}
	}
}
