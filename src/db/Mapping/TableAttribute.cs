using System;

namespace cz.belletix.db.Mapping
{
	/// <summary>
	/// Tabulka, do které se třída ukládá, a její klíčový sloupec.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableAttribute : Attribute
	{
		private string mTable;
		private string mKeyColumn;

		public TableAttribute(string table, string keyColumn)
		{
			mTable = table;
			mKeyColumn = keyColumn;
		}

		public string Table
		{
			get { return mTable; }
		}

		public string KeyColumn
		{
			get { return mKeyColumn; }
		}
	}
}
