/*
 * Turns the pending changes of a DataTable into INSERT, UPDATE and DELETE statements and runs them
 * one row at a time on a given connection and transaction. Upper-case lists of key, ignored and
 * force-update columns, plus an optional auto-increment column, decide which columns each
 * statement sets and which it matches on. GetCommand builds each command through the abstract
 * Create*Command methods the first time a row in that state appears, and CreateCommand supplies
 * the provider's command object. After an insert, the row can take back its new identity value,
 * and a whole pass can end by accepting the table's changes.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.ComponentModel;
using System.Text;




namespace LANBERIO
{
	/// <summary>
	/// Holds the settings for one table together with its cached commands. Subclasses choose the
	/// provider through CreateCommand.
	/// </summary>
	public abstract class CommandGenerator:IDisposable
	{
		protected DataTable m_dtTable;
		protected string m_strTableName;
		/// <summary>
		/// IsAutoIncrement compares this name without regard to case, but the identity write-back
		/// uses it exactly as stored to index the row.
		/// </summary>
		protected string m_strAutoIncField;
		/// <summary>
		/// IsPKColumn upper-cases the column name before the lookup, so any list assigned through
		/// PKFields must also hold upper-case names; the same holds for the two lists below.
		/// </summary>
		protected ArrayList m_aPKFields;
		protected ArrayList m_aIgnoreFields;
		protected ArrayList m_aForceUpdateFields;

		/// <summary>
		/// Each command is built on first need by GetCommand or CreateAllCommand and then reused
		/// for every later row. Dispose releases them.
		/// </summary>
		DbCommand m_cmdInsert;
		DbCommand m_cmdUpdate;
		DbCommand m_cmdDelete;
		DbCommand m_cmdIdentity;
		/// <summary>
		/// Lets Dispose run its clean-up only once.
		/// </summary>
		protected bool m_bDisposed;

		[Description("生成Insert命令")]
		public abstract void CreateInsertCommand();
		[Description("生成Update命令")]
		public abstract void CreateUpdateCommand();
		[Description("生成Delete命令")]
		public abstract void CreateDeleteCommand();
        public abstract DbCommand CreateCommand();
		/// <summary>
		/// Both constructors call this. It leaves every list and command null, so each one is
		/// created on first use.
		/// </summary>
		private void Initial(DataTable dtTable,string strTableName)
		{
			m_bDisposed =false;
			m_dtTable = dtTable;
			m_strTableName = strTableName;
			m_strAutoIncField = null;
			m_aPKFields = null;
			m_aIgnoreFields = null;
			m_cmdInsert = null;
			m_cmdUpdate = null;
			m_cmdDelete = null;
			m_cmdIdentity = null;
			m_aForceUpdateFields = null;

		}
		

		/// <summary>
		/// Creates the list if it is absent. Otherwise it clears the list, but only when
		/// bExistClear is true. The two helpers below follow the same pattern.
		/// </summary>
		private void CreateIFFields(bool bExistClear)
		{
			if(m_aIgnoreFields ==null)
			{
				m_aIgnoreFields = new ArrayList();
			}
			else
			{
				if(bExistClear)
				{
					m_aIgnoreFields.Clear();
				}
			}
		}

		private void CreatePKFields(bool bExistClear)
		{
			if(m_aPKFields ==null)
			{
				m_aPKFields = new ArrayList();
			}
			else
			{
				if(bExistClear)
				{
					m_aPKFields.Clear();
				}
			}
		}

		private void CreateFUFields(bool bExistClear)
		{
			if(m_aForceUpdateFields ==null)
			{
				m_aForceUpdateFields = new ArrayList();
			}
			else
			{
				if(bExistClear)
				{
					m_aForceUpdateFields.Clear();
				}
			}
		}


		/// <summary>
		/// True when the column is flagged AutoIncrement or when its name matches AutoIncField
		/// ignoring case. A column can therefore be treated as an identity even if the DataTable
		/// does not mark it.
		/// </summary>
		protected bool IsAutoIncrement(DataColumn dc)
		{
			return dc.AutoIncrement || (m_strAutoIncField!=null && String.Compare(dc.ColumnName,m_strAutoIncField,true)==0);
		}

		/// <summary>
		/// A null list means no column is ignored.
		/// </summary>
		protected bool IsColumnIgnore(DataColumn dc)
		{
			return m_aIgnoreFields!=null && m_aIgnoreFields.Contains(dc.ColumnName.ToUpper());
		}

		protected bool IsPKColumn(DataColumn dc)
		{
			return m_aPKFields!=null && m_aPKFields.Contains(dc.ColumnName.ToUpper());
		}

		protected bool IsFUFColumn(DataColumn dc)
		{
			return m_aForceUpdateFields!=null && m_aForceUpdateFields.Contains(dc.ColumnName.ToUpper());
		}
		/// <summary>
		/// Maps a row state to its cached command and builds the command on the first request.
		/// Unchanged, Detached and any other state fall through and return null, and Execute then
		/// skips the row.
		/// </summary>
		protected DbCommand GetCommand(DataRowState rowState)
		{
			DbCommand cmd = null;
			switch(rowState)
			{
				case DataRowState.Added:
					if(m_cmdInsert ==null)
					{
						CreateInsertCommand();
					}
					cmd = m_cmdInsert;
					break;
				case DataRowState.Deleted:
					if(m_cmdDelete==null)
					{
						CreateDeleteCommand();
					}
					cmd = m_cmdDelete;
					break;
				case DataRowState.Modified:
					if(m_cmdUpdate ==null)
					{
						CreateUpdateCommand();
					}
					cmd = m_cmdUpdate;
					break;
			}
			return cmd;
		}
		/// <summary>
		/// The connection comes from the transaction, so trans must not be null.
		/// </summary>
		public void Execute(DbTransaction trans,bool bAutoReplaceAutoInc)
		{
			DbConnection con = trans.Connection;
			Execute(con,trans,bAutoReplaceAutoInc, true, false);
		}

		[Description("更新全部DataTable*同时AcceptChange,如果bAutoReplaceAutoInc为true，将取回自动增加")]
		public void Execute(DbConnection con,DbTransaction trans, bool bAutoReplaceAutoInc)
		{
			Execute(con, trans, bAutoReplaceAutoInc,true, false);
		}
		public void Execute(DbTransaction trans, bool bAutoReplaceAutoInc, bool bAcceptChange, bool bStepExecute)
		{
			DbConnection con = trans.Connection;
			Execute(con, trans, bAutoReplaceAutoInc, bAcceptChange, bStepExecute);
		}

		[Description("更新全部DataTable*,如果bAutoReplaceAutoInc为true，将取回自动增加,如果bAcceptChange==true则最后会AcceptChange;如果bStepExecute==true则按先顺序(Delete->Update->Insert)操作")]
		public void Execute(DbConnection con, DbTransaction trans, bool bAutoReplaceAutoInc, bool bAcceptChange, bool bStepExecute)
		{
			bool bopen = false;
			// If the connection is closed, it is opened here and closed again in finally. The
			// given transaction is dropped, so the rows run without one.
			if(con.State != ConnectionState.Open)
			{
				con.Open();
				bopen = true;
				trans = null;
			}
			
			try
			{
				// Step mode runs all deletes, then all updates, then all inserts, each batch taken
				// by Select with the matching DataViewRowState. Select returns an array, so
				// accepting each row as it runs does not disturb the iteration.
				if(bStepExecute)
				{
					Execute(m_dtTable.Select(null,null,DataViewRowState.Deleted),con,trans,bAutoReplaceAutoInc,bAcceptChange);
					Execute(m_dtTable.Select(null,null,DataViewRowState.ModifiedCurrent),con,trans,bAutoReplaceAutoInc,bAcceptChange);
					Execute(m_dtTable.Select(null,null,DataViewRowState.Added),con,trans,bAutoReplaceAutoInc,bAcceptChange);
				}
				else
				{
					// Otherwise rows run in table order with per-row accept turned off. Accepting
					// a deleted row removes it from Rows and would shift the indices of this loop,
					// so the table is accepted once at the end.
					DataRowCollection drss = m_dtTable.Rows;
					int i;
					int count=drss.Count;
					for(i=0;i<count;i++)
					{
						DataRow dr = drss[i];
						Execute(dr,con,trans,bAutoReplaceAutoInc,false,dr.RowState);
					}
					if(bAcceptChange)
					{
						m_dtTable.AcceptChanges();
					}
				}
			}
			finally
			{
				if(bopen)
				{
					con.Close();
				}
			}

		}

		/// <summary>
		/// Chooses the command by drState rather than by the row's own state. This is what lets
		/// ForceInsertExecute send any row through the insert command.
		/// </summary>
		public void Execute(DataRow dr,DbConnection con,DbTransaction trans,bool bAutoReplaceAutoInc, bool bAcceptChange,DataRowState drState)
		{
			DbCommand cmd = GetCommand(drState);
			if(cmd!=null)
			{
				cmd.Execute(dr,con,trans);
				// The new key is fetched only after the insert command and only when an
				// auto-increment column is named. It is read with the identity query on the same
				// connection and transaction and written into the row. Because of Convert.ToInt32,
				// the value must fit in an int.
				if(bAutoReplaceAutoInc && cmd==m_cmdInsert && m_strAutoIncField!=null)
				{
					CreateIdentityCommand();
					m_cmdIdentity.Connection = con;
					m_cmdIdentity.Transaction = trans;
					dr[m_strAutoIncField]=Convert.ToInt32(m_cmdIdentity.ExecuteScalar());
					// Detaching afterwards means the cached identity command keeps no reference to
					// this connection or transaction between rows.
					m_cmdIdentity.Connection = null;
					m_cmdIdentity.Transaction = null;
				}
				// When bAcceptChange is true, the value written back becomes part of the row's
				// Original version.
				if(bAcceptChange)
				{
					dr.AcceptChanges();
				}
			}
		}

		[Description("按DataRow执行命令,如果bAutoReplaceAutoInc为true，将取回自动增加")]
		public void Execute(DataRow dr,DbConnection con,DbTransaction trans,bool bAutoReplaceAutoInc, bool bAcceptChange)
		{
			Execute(dr,con,trans,bAutoReplaceAutoInc,bAcceptChange, dr.RowState);

		}
		/// <summary>
		/// Each row is accepted right after it runs when bAcceptChange is true. This is safe for
		/// deleted rows because the rows come from an array rather than from the live Rows
		/// collection.
		/// </summary>
		protected void Execute(DataRow[] drs,DbConnection con,DbTransaction trans,bool bAutoReplaceAutoInc, bool bAcceptChange)
		{
			int count = drs.Length;
			int i;
			for(i=0;i<count;i++)
			{
				DataRow dr = drs[i];
				Execute(dr,con,trans,bAutoReplaceAutoInc,bAcceptChange,dr.RowState);
			}

		}
		protected void Execute(DataRow dr,DbTransaction trans,bool bAutoReplaceAutoInc, bool bAcceptChange)
		{
			DbConnection con = trans.Connection;
			Execute(dr,con,trans,bAutoReplaceAutoInc,bAcceptChange, dr.RowState);
		}
		/// <summary>
		/// The table's own TableName becomes the name used in the SQL.
		/// </summary>
		public CommandGenerator(DataTable dtTable)
		{
			Initial(dtTable,dtTable.TableName);
		}
		public CommandGenerator(DataTable dtTable,string strTableName)
		{
			Initial(dtTable,strTableName);
		}

		/// <summary>
		/// Builds the INSERT (Added), UPDATE (Modified) or DELETE (Deleted) command from the table's
		/// columns. Values go in as parameters bound to their source column, marked by name (@p0,
		/// @p1, ...) when bNamedParameter is true, else by position (?).
		/// </summary>
		protected DbCommand BuildCommand(DataRowState rowState,bool bNamedParameter)
		{
			DbCommand cmd = CreateCommand();
			StringBuilder sbColumns = new StringBuilder();
			StringBuilder sbValues = new StringBuilder();
			StringBuilder sbWhere = new StringBuilder();
			DataColumnCollection dcs = m_dtTable.Columns;
			foreach(DataColumn dc in dcs)
			{
				// For Added, every column that is neither ignored nor auto-increment is inserted.
				// For Modified, auto-increment columns are never set; any other column is set when
				// it is force-updated, or when it is neither ignored nor a key. Deleted takes no
				// columns in this loop.
				if(rowState == DataRowState.Added ? !IsColumnIgnore(dc) && !IsAutoIncrement(dc)
					: rowState == DataRowState.Modified && !IsAutoIncrement(dc) && (IsFUFColumn(dc) || !IsColumnIgnore(dc) && !IsPKColumn(dc)))
				{
					string strMark = AddParameter(cmd,dc,DataRowVersion.Current,bNamedParameter);
					sbColumns.Append(sbColumns.Length==0?"":",").Append("[").Append(dc.ColumnName).Append("]");
					if(rowState == DataRowState.Added)
					{
						sbValues.Append(sbValues.Length==0?"":",").Append(strMark);
					}
					else
					{
						sbColumns.Append("=").Append(strMark);
					}
				}
			}
			// The key parameters come after the SET ones, as positional parameters need.
			foreach(DataColumn dc in dcs)
			{
				// Key values use the Original version, so the WHERE clause matches the row as it
				// was read even when the key has since been edited.
				if(rowState != DataRowState.Added && IsPKColumn(dc))
				{
					sbWhere.Append(sbWhere.Length==0?" WHERE [":" AND [").Append(dc.ColumnName).Append("]=")
						.Append(AddParameter(cmd,dc,DataRowVersion.Original,bNamedParameter));
				}
			}
			// Example with table T, columns ID (AutoIncrement, key), NAME and QTY, and named
			// parameters. Added gives "INSERT INTO T ([NAME],[QTY]) VALUES (@p0,@p1)". Modified
			// gives "UPDATE T SET [NAME]=@p0,[QTY]=@p1 WHERE [ID]=@p2". Deleted gives "DELETE FROM
			// T WHERE [ID]=@p0".
			switch(rowState)
			{
				case DataRowState.Added:
					// Column names are wrapped in brackets, but the table name goes in exactly as
					// stored.
					cmd.CommandText = "INSERT INTO " + m_strTableName + " (" + sbColumns + ") VALUES (" + sbValues + ")";
					break;
				case DataRowState.Modified:
					cmd.CommandText = "UPDATE " + m_strTableName + " SET " + sbColumns + sbWhere;
					break;
				default:
					cmd.CommandText = "DELETE FROM " + m_strTableName + sbWhere;
					break;
			}
			return cmd;
		}

		/// <summary>
		/// Adds a parameter bound to the column in the given version and returns its mark in the SQL.
		/// </summary>
		private string AddParameter(DbCommand cmd,DataColumn dc,DataRowVersion version,bool bNamedParameter)
		{
			DbParameter p = cmd.CreateParameter();
			// Numbering by the current parameter count yields @p0, @p1 and so on, in the order the
			// parameters are added. This keeps the names unique within one command.
			p.ParameterName = "@p" + cmd.Parameters.Count;
			p.SourceColumn = dc.ColumnName;
			p.SourceVersion = version;
			cmd.Parameters.Add(p);
			// In positional mode the SQL carries "?", and the parameter is matched by its place in
			// the collection. It still gets a name.
			return bNamedParameter ? p.ParameterName : "?";
		}

		[Description("获取或设置表名")]
		public string TableName
		{
			get
			{
				return m_strTableName;
			}
			set
			{
				m_strTableName = value;
			}
		}
		/// <summary>
		/// Replacing the table does not rebuild any commands that are already cached.
		/// </summary>
		[Description("获取或设置表")]
		public DataTable Table
		{
			get
			{
				return m_dtTable;
			}
			set
			{
				m_dtTable = value;
			}
		}
		[Description("获取或设置自动增加的列名")]
		public string AutoIncField
		{
		get
			{
				return m_strAutoIncField;
			}
			set
			{
				m_strAutoIncField = value;
			}
		}
		/// <summary>
		/// A list assigned here is used as is, so it must hold upper-case names to match.
		/// </summary>
		[Description("获取或设置更新时强制加入的字段")]
		public ArrayList ForceUpdateFields
		{
			get
			{
				return m_aForceUpdateFields;
			}
			set
			{
				m_aForceUpdateFields= value;
			}
		}
		[Description("加入更新时强制加入的字段")]
		public void AddFUF(string strFUF)
		{
			if(m_aForceUpdateFields ==null)
			{
				m_aForceUpdateFields = new ArrayList();
			}
			strFUF = strFUF.ToUpper();
			if(!m_aForceUpdateFields.Contains(strFUF))
			{
				m_aForceUpdateFields.Add(strFUF);
			}
		}
		[Description("加入一些更新时强制加入的字段")]
		public void AddRangeFUF(string[] strFUFs)
		{
			if(m_aForceUpdateFields ==null)
			{
				m_aForceUpdateFields = new ArrayList();
			}
			int count = strFUFs.Length;
			int i;
			for(i=0;i<count;i++)
			{
				
				string strTemp = strFUFs[i].ToUpper();
				if(!m_aForceUpdateFields.Contains(strTemp))
				{
					m_aForceUpdateFields.Add(strTemp);
				}
			}

		}

		/// <summary>
		/// A null or empty call does nothing. One name goes to AddFUF and several go to
		/// AddRangeFUF, with the same result either way.
		/// </summary>
		public void AddForceUpdateFields(params string[] strFUFs)
		{
			if(strFUFs!=null)
			{
				int count = strFUFs.Length;
				if(count>0)
				{
                    if (count == 1)
                        AddFUF(strFUFs[0]);
                    else
                        AddRangeFUF(strFUFs);
				}

			}
		
		}
		[Description("移去更新时强制加入的字段")]
		public void RemoveFUF(string strFUF)
		{
			if(m_aForceUpdateFields !=null)
			{
				m_aForceUpdateFields.Remove(strFUF.ToUpper());
			}

		}
		[Description("获取或设置忽略的字段")]
		public ArrayList IgnoreFields
		{
			get
			{
				return m_aIgnoreFields;
			}
			set
			{
				m_aIgnoreFields= value;
			}
		}
		[Description("加入忽略的字段")]
		public void AddIF(string strIF)
		{
			if(m_aIgnoreFields ==null)
			{
				m_aIgnoreFields = new ArrayList();
			}
			strIF = strIF.ToUpper();
			if(!m_aIgnoreFields.Contains(strIF))
			{
				m_aIgnoreFields.Add(strIF);
			}
		}
		[Description("加入一些忽略的字段")]
		public void AddRangeIF(string[] strIFs)
		{
			if(m_aIgnoreFields ==null)
			{
				m_aIgnoreFields = new ArrayList();
			}
			int count = strIFs.Length;
			int i;
			for(i=0;i<count;i++)
			{
				
				string strTemp = strIFs[i].ToUpper();
				if(!m_aIgnoreFields.Contains(strTemp))
				{
					m_aIgnoreFields.Add(strTemp);
				}
			}

		}

		public void AddIgnoreFields(params string[] strIFs)
		{
			if(strIFs!=null)
			{
				int count = strIFs.Length;
				if(count>0)
				{
					if(count == 1)
						AddIF(strIFs[0]);
					else
						AddRangeIF(strIFs);
				}
			}

		}
		[Description("移去忽略的字段")]
		public void RemoveIF(string strIF)
		{
			if(m_aIgnoreFields !=null)
			{
				m_aIgnoreFields.Remove(strIF.ToUpper());
			}

		}
		[Description("根据使用的字段确定忽略的字段")]
		public void SetIFFromUF(string[] strUFs)
		{
			if(m_aIgnoreFields ==null)
			{
				m_aIgnoreFields = new ArrayList();
			}
			else
			{
				m_aIgnoreFields.Clear();
			}
			ArrayList aUsedFields = new ArrayList();
			int i;
			int count;
			count = strUFs.Length;
			for(i=0;i<count;i++)
			{
				aUsedFields.Add(strUFs[i].ToUpper());
			}
			DataColumnCollection dcs = m_dtTable.Columns;
			count = dcs.Count;
			for(i=0;i<count;i++)
			{
				string strDC = dcs[i].ColumnName.ToUpper();
				if(!aUsedFields.Contains(strDC))
				{
					m_aIgnoreFields.Add(strDC);
				}
			}
		}
		/// <summary>
		/// A null or empty argument leaves the ignore list unchanged instead of ignoring every
		/// column.
		/// </summary>
		public void SetIgnoreFieldsFromUesedFields(params string[] strUFs)
		{
			if(strUFs!=null && strUFs.Length>0)
			{
				SetIFFromUF(strUFs);
			}
		
		}
		[Description("获取或设置主键")]
		public ArrayList PKFields
		{
			get
			{
				return m_aPKFields;
			}
			set
			{
				m_aPKFields= value;
			}
		}
		[Description("加入主键")]
		public void AddPK(string strPK)
		{
			if(m_aPKFields ==null)
			{
				m_aPKFields = new ArrayList();
			}
			strPK = strPK.ToUpper();
			if(!m_aPKFields.Contains(strPK))
			{
				m_aPKFields.Add(strPK);
			}
		}
		[Description("加入一些主键")]
		public void AddRangePK(string[] strPKs)
		{
			if(m_aPKFields ==null)
			{
				m_aPKFields = new ArrayList();
			}
			int count = strPKs.Length;
			int i;
			for(i=0;i<count;i++)
			{
				
				string strTemp = strPKs[i].ToUpper();
				if(!m_aPKFields.Contains(strTemp))
				{
					m_aPKFields.Add(strTemp);
				}
			}

		}

		public void AddPKFields(params string[] strPKs)
		{
			if(strPKs!=null)
			{
				int count = strPKs.Length;
				if(count>0)
				{
					if(count == 1)
						AddPK(strPKs[0]);
					else
						AddRangePK(strPKs);
				}
			}
		}
		[Description("移去主键")]
		public void RemovePK(string strPK)
		{
			if(m_aPKFields !=null)
			{
				m_aPKFields.Remove(strPK.ToUpper());
			}

		}
		[Description("将自动增加字段设为主键,如果AutoIncField==NULL,返回false")]
		public bool SetAutoIncFieldAsPKField()
		{
			if(m_strAutoIncField ==null)
				return false;
			if(m_aPKFields ==null)
			{
				m_aPKFields = new ArrayList();
			}
			else
			{
				m_aPKFields.Clear();
			}
			m_aPKFields.Add(m_strAutoIncField.ToUpper());
			return true;
		}

		/// <summary>
		/// A command assigned here is used as is by GetCommand in place of a built one.
		/// </summary>
		[Description("获取或设置Insert命令")]
		public DbCommand InsertCommand
		{
			get	
			{
				return m_cmdInsert;
			}
			set
			{
				m_cmdInsert = value;
			}
		}
		[Description("获取或设置Update命令")]
		public DbCommand UpdateCommand
		{
			get	
			{
				return m_cmdUpdate;
			}
			set
			{
				m_cmdUpdate = value;
			}
		}
		[Description("获取或设置Delete命令")]
		public DbCommand DeleteCommand
		{
			get	
			{
				return m_cmdDelete;
			}
			set
			{
				m_cmdDelete= value;
			}
		}
		
		/// <summary>
		/// Created only once. The query reads the last identity value produced on the connection it
		/// runs on.
		/// </summary>
		public void CreateIdentityCommand()
		{
			if(m_cmdIdentity ==null)
			{
				m_cmdIdentity= CreateCommand();
				m_cmdIdentity.CommandText = "Select @@IDENTITY";
			}
		}

		[Description("生成所有命令")]
		public void CreateAllCommand()
		{
			if(m_cmdInsert ==null)
			{
				CreateInsertCommand();
			}
			if(m_cmdUpdate ==null)
			{
				CreateUpdateCommand();
			}
			if(m_cmdDelete==null)
			{
				CreateDeleteCommand();
			}
			if(m_cmdIdentity==null)
			{
				m_cmdIdentity= CreateCommand();
				m_cmdIdentity.CommandText = "Select @@IDENTITY";
			}
			

		}
		[Description("自动取得自动增加字段")]
		public void GetAutoIncField()
		{
			m_strAutoIncField = null;
			int i;
			DataColumnCollection aDC = m_dtTable.Columns;
			int count = aDC.Count;
			for(i=0;i<count;i++)
			{
				DataColumn dc = aDC[i];
				if(dc.AutoIncrement)
				{
					m_strAutoIncField = dc.ColumnName;
					break;
				}
			}

		}
		
		/// <summary>
		/// Same as Execute, with accept and step mode both turned on.
		/// </summary>
		public void StepExecute(DbTransaction trans, bool bAutoReplaceAutoInc)
		{
			DbConnection con = trans.Connection;
			Execute(con,trans,bAutoReplaceAutoInc, true, true);
		}

		[Description("顺序更新全部DataTable*同时AcceptChange,如果bAutoReplaceAutoInc为true，将取回自动增加")]
		public void StepExecute(DbConnection con,DbTransaction trans, bool bAutoReplaceAutoInc)
		{
			Execute(con, trans, bAutoReplaceAutoInc,true, true);
		}

        /// <summary>
        /// Every row, whatever its state, goes through the insert command. Row states are not
        /// checked.
        /// </summary>
        public void ForceInsertExecute(DbConnection con, DbTransaction trans, bool bAutoReplaceAutoInc, bool bAcceptChange)
        {

            DataRowCollection drss = m_dtTable.Rows;
            int i;
            int count = drss.Count;
            for (i = 0; i < count; i++)
            {
                DataRow dr = drss[i];
                Execute(dr, con, trans, bAutoReplaceAutoInc, bAcceptChange, DataRowState.Added);
            }
        }

        public void ForceInsertExecute(DbTransaction trans, bool bAutoReplaceAutoInc, bool bAcceptChange)
        {
            DbConnection con = trans.Connection;
            ForceInsertExecute(con, trans, bAutoReplaceAutoInc, bAcceptChange);
        }

		/// <summary>
		/// The disposing flag is not consulted. The lists are cleared and the four commands
		/// disposed on the first call only.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(!m_bDisposed)
			{
				if(m_aPKFields!=null)
				{
					m_aPKFields.Clear();
				}
				if(m_aIgnoreFields!=null)
				{
					m_aIgnoreFields.Clear();
				}
				if(m_aForceUpdateFields!=null)
				{
					m_aForceUpdateFields.Clear();
				}
				if(m_cmdInsert!=null)m_cmdInsert.Dispose();
				if(m_cmdUpdate!=null)m_cmdUpdate.Dispose();
				if(m_cmdDelete!=null)m_cmdDelete.Dispose();
				if(m_cmdIdentity!=null)m_cmdIdentity.Dispose();
			}
			m_bDisposed = true;
		}

		public virtual void  Dispose()
		{
		
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}
