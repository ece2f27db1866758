using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using MySqlConnector;
using cz.belletix.db.Mapping;

namespace cz.belletix.db
{
	/// <summary>
	/// Data access knihovna nad MariaDB. SQL objektů je v dialektu Oracle, proto každá session běží
	/// v sql_mode=ORACLE. Všechny příkazy běží v otevřené transakci, pokud nějaká je.
	/// </summary>
	public class DBLib
	{
		private MySqlConnection mConnection;
		private MySqlTransaction mTransaction;

		public DBLib(string connectionString)
		{
			mConnection = new MySqlConnection(connectionString);
			mConnection.Open();
			ExecuteNonQuery("SET SESSION sql_mode = 'ORACLE'", null);
		}

		#region Transakce

		/// <summary>
		/// Otevře transakci. Vrací false, pokud už jedna otevřená je (commit pak patří tomu, kdo ji otevřel).
		/// </summary>
		public bool BeginTransaction()
		{
			if (mTransaction != null)
				return false;
			mTransaction = mConnection.BeginTransaction();
			return true;
		}

		public void CommitTransaction()
		{
			if (mTransaction == null)
				return;
			mTransaction.Commit();
			mTransaction = null;
		}

		public void RollbackTransaction()
		{
			if (mTransaction == null)
				return;
			mTransaction.Rollback();
			mTransaction = null;
		}

		#endregion

		#region Dotazy

		public DataTable GetDataTable(string sql, ParameterCollection pars)
		{
			return fill(command(sql, pars));
		}

		public DataTable GetDataTable(string entity, string sql, ParameterCollection pars)
		{
			DataTable dt = GetDataTable(sql, pars);
			dt.TableName = entity;
			return dt;
		}

		/// <summary>
		/// První hodnota výsledku jako string
		/// </summary>
		public string GetResult(string sql, ParameterCollection pars)
		{
			return Convert.ToString(command(sql, pars).ExecuteScalar());
		}

		public long GetLongResult(string sql, ParameterCollection pars)
		{
			return Convert.ToInt64(command(sql, pars).ExecuteScalar());
		}

		public int ExecuteNonQuery(string sql, ParameterCollection pars)
		{
			return command(sql, pars).ExecuteNonQuery();
		}

		/// <summary>
		/// Strom ve sloupcích kořenového dotazu: každý kořen a za ním do hloubky jeho potomci (řádky dotazu
		/// sqlChild, jejichž parentColumn je keyColumn rodiče) v pořadí dotazu. První sloupec nese hloubku:
		/// kořenový dotaz 0, dotaz potomků @PAR_LEVEL.
		/// </summary>
		public DataTable GetHierarchy(string sqlRoot, ParameterCollection parsRoot, string sqlChild, ParameterCollection parsChild, string keyColumn, string parentColumn)
		{
			DataTable roots = GetDataTable(sqlRoot, parsRoot);
			DataTable ret = roots.Clone();
			// potomci podle úrovně, dotaz se spustí jednou pro každou úroveň
			List<DataTable> levels = new List<DataTable>();

			void add(DataRow row, int level)
			{
				ret.Rows.Add(row.ItemArray);
				if (levels.Count == level)
				{
					MySqlCommand cmd = command(sqlChild, parsChild);
					cmd.Parameters.AddWithValue("@PAR_LEVEL", level + 1);
					levels.Add(fill(cmd));
				}
				foreach (DataRow child in levels[level].Rows)
				{
					if (child[parentColumn].Equals(row[keyColumn]))
						add(child, level + 1);
				}
			}

			foreach (DataRow root in roots.Rows)
				add(root, 0);
			return ret;
		}

		#endregion

		#region Záznamy objektů

		/// <summary>
		/// Další hodnota sekvence, kterou sdílí všechny tabulky (ID0 ukazují na objekty libovolné tabulky)
		/// </summary>
		public long IdGen(string entity, string typeName)
		{
			return GetLongResult("SELECT ID_SEQ.NEXTVAL FROM DUAL", null);
		}

		/// <summary>
		/// Naplní [Column] vlastnosti objektu z řádku jeho [Table] s daným klíčem. Pro id &lt;= 0 nečte nic.
		/// </summary>
		public void LoadRecord(object obj, long id)
		{
			if (id <= 0)
				return;
			TableAttribute table = getTable(obj);
			ParameterCollection pars = new ParameterCollection(this);
			pars.AddLong("ID", id);
			DataTable dt = GetDataTable(string.Format("SELECT * FROM {0} WHERE {1} = @ID", table.Table, table.KeyColumn), pars);
			if (dt.Rows.Count == 0)
				throw new Exception(string.Format("V tabulce {0} není záznam s ID {1}", table.Table, id));

			foreach (PropertyInfo prop in obj.GetType().GetProperties())
			{
				string column = getColumn(prop);
				if (column == null)
					continue;
				object value = dt.Rows[0][column];
				Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
				prop.SetValue(obj, value == DBNull.Value ? null : Convert.ChangeType(value, type));
			}
		}

		/// <summary>
		/// Uloží [Column] vlastnosti objektu do řádku jeho [Table]. Vrací ID záznamu.
		/// </summary>
		/// <param name="forceInsert">baseObject.Save dává vždy false; na uložení nemá vliv</param>
		public long InsertOrUpdateRecord(object obj, long id, bool forceInsert)
		{
			TableAttribute table = getTable(obj);
			ParameterCollection pars = new ParameterCollection(this);
			foreach (PropertyInfo prop in obj.GetType().GetProperties())
			{
				string column = getColumn(prop);
				if (column != null)
					pars.Add(column, prop.GetValue(obj));
			}
			return InsertOrUpdateRecord(table.Table, obj.GetType().Name, table.KeyColumn, id, pars);
		}

		/// <summary>
		/// Pro id &lt;= 0 vloží záznam s novým ID z IdGen. Pro kladné id záznam s tímto ID aktualizuje,
		/// a není-li, vloží ho pod tímto ID. Jména parametrů jsou sloupce. Vrací ID záznamu.
		/// </summary>
		public long InsertOrUpdateRecord(string table, string typeName, string keyColumn, long id, ParameterCollection pars)
		{
			bool exists = false;
			if (id <= 0)
			{
				id = IdGen(table, typeName);
			}
			else
			{
				ParameterCollection key = new ParameterCollection(this);
				key.AddLong("ID", id);
				exists = GetLongResult(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = @ID", table, keyColumn), key) > 0;
			}

			StringBuilder sql = new StringBuilder();
			if (exists)
			{
				sql.Append("UPDATE ").Append(table).Append(" SET ");
				for (int i = 0; i < pars.Parameters.Count; i++)
					sql.Append(i == 0 ? "" : ", ").Append(pars.Parameters[i].Key).Append(" = @").Append(pars.Parameters[i].Key);
				sql.Append(" WHERE ").Append(keyColumn).Append(" = @").Append(keyColumn);
			}
			else
			{
				StringBuilder values = new StringBuilder("@").Append(keyColumn);
				sql.Append("INSERT INTO ").Append(table).Append(" (").Append(keyColumn);
				foreach (KeyValuePair<string, object> par in pars.Parameters)
				{
					sql.Append(", ").Append(par.Key);
					values.Append(", @").Append(par.Key);
				}
				sql.Append(") VALUES (").Append(values).Append(")");
			}

			MySqlCommand cmd = command(sql.ToString(), pars);
			cmd.Parameters.AddWithValue("@" + keyColumn, id);
			cmd.ExecuteNonQuery();
			return id;
		}

		#endregion

		#region Pomocné metody

		private MySqlCommand command(string sql, ParameterCollection pars)
		{
			MySqlCommand cmd = new MySqlCommand(sql, mConnection, mTransaction);
			if (pars != null)
			{
				foreach (KeyValuePair<string, object> par in pars.Parameters)
					cmd.Parameters.AddWithValue("@" + par.Key, par.Value ?? DBNull.Value);
			}
			return cmd;
		}

		private static DataTable fill(MySqlCommand cmd)
		{
			DataTable dt = new DataTable();
			using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
			{
				da.Fill(dt);
			}
			return dt;
		}

		private static TableAttribute getTable(object obj)
		{
			return obj.GetType().GetCustomAttribute<TableAttribute>();
		}

		/// <summary>
		/// Sloupec vlastnosti s [Column], jinak null
		/// </summary>
		private static string getColumn(PropertyInfo prop)
		{
			ColumnAttribute column = prop.GetCustomAttribute<ColumnAttribute>();
			if (column == null)
				return null;
			return column.Column ?? prop.Name;
		}

		#endregion
	}
}
