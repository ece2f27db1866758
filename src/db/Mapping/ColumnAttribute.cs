using System;

namespace cz.belletix.db.Mapping
{
	/// <summary>
	/// Vlastnost uložená ve sloupci tabulky. Bez jména je sloupcem jméno vlastnosti.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ColumnAttribute : Attribute
	{
		private string mColumn;

		public ColumnAttribute()
		{
		}

		public ColumnAttribute(string column)
		{
			mColumn = column;
		}

		public string Column
		{
			get { return mColumn; }
		}
	}
}
