using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;

namespace Example
{
	/// <summary>
	/// Ukázka knihovny: jazyk, číselník stavů, pojmenovaný objekt s dvěma stavy, hodnotou vlastnosti
	/// a vztahem k dalšímu objektu, a co se z databáze přečte zpět.
	/// </summary>
	class Program
	{
		static void Main()
		{
			string connection = Environment.GetEnvironmentVariable("ISOR_DB_CONNECTION")
				?? "Server=127.0.0.1;Port=3306;Database=isor;User ID=isor;Password=isor";
			DBLib DB = new DBLib(connection);

			// jazyk CZ
			baseLanguage language = new baseLanguage(DB, "CZ");
			language.Load("CZ");
			if (language.ID <= 0)
			{
				language = new baseLanguage(DB, "CZ");
				language.Code = "CZ";
				language.Name = "Čeština";
				language.IsSystemBool = true;
				language.ValidFrom = DateTime.Now;
				language.ValidTo = new DateTime(2999, 1, 1);
				baseException.MinusCheck(language.Save(), language);
			}

			// číselník stavů STATES se dvěma stavy, a skupina pro objekty ukázky
			long idStates = EnsureListGroup(DB, "STATES", "Stavy");
			EnsureList(DB, idStates, "NEW", "Nový", 1);
			EnsureList(DB, idStates, "DONE", "Hotový", 2);
			long idItems = EnsureListGroup(DB, "EXAMPLE", "Objekty ukázky");

			// vlastnost a typ vztahu
			if (baseProperty.GetIdPropertyByCode(DB, "COLOR") <= 0)
			{
				baseProperty color = new baseProperty(DB, "CZ");
				color.Code = "COLOR";
				color.Name = "Barva";
				color.DataType = "S";
				color.ValidFrom = DateTime.Now;
				color.ValidTo = new DateTime(2999, 1, 1);
				baseException.MinusCheck(color.Save(), color);
			}
			if (baseRoleType.GetIdRoleTypeByCodeAndGroup(DB, "PART", 1) <= 0)
			{
				baseRoleType part = new baseRoleType(DB, "CZ");
				part.Code = "PART";
				part.Name = "Část";
				part.IdRoleTypeGroup = 1;
				baseException.MinusCheck(part.Save(), part);
			}

			// pojmenovaný objekt s novým kódem a druhý objekt, ke kterému se váže
			long idObject = EnsureList(DB, idItems, baseObject.GenNewObjectCode(DB, "OBJ", 10), "Objekt ukázky", 0);
			long idOther = EnsureList(DB, idItems, baseObject.GenNewObjectCode(DB, "OBJ", 10), "Druhý objekt", 0);
			baseList item = new baseList(DB, "CZ", idObject);

			item.SetState("NEW");
			item.SetState("DONE");
			item.SetValue("COLOR", "modrá", 0);
			item.NewIdToRelationship(0, idOther, "PART", "ObjectRoleGroup");

			Console.WriteLine("Objekt {0} ({1})", item.Code, item.ID);
			Console.WriteLine("Jméno: {0}", item.GetObjectName());
			Console.WriteLine("Stav: {0} ({1})", item.GetObjectStateCode(), item.GetObjectStateName());
			Console.WriteLine("COLOR: {0}", item.GetValue("COLOR").StringValue);
			foreach (DataRow rel in item.GetRelationships(0, "PART", "ObjectRoleGroup").Rows)
				Console.WriteLine("Vztah PART: {0} -> {1}", rel["ID0"], rel["ID1"]);
			foreach (DataRow log in baseLog.GetObjectLogs(DB, item.ID).Rows)
				Console.WriteLine("Log: {0:yyyy-MM-dd HH:mm:ss} {1}", log["DATETIME"], log["OPERATION"]);
		}

		/// <summary>
		/// ID skupiny číselníku s daným kódem; není-li, založí ji
		/// </summary>
		static long EnsureListGroup(DBLib DB, string code, string name)
		{
			long id = baseListGroup.GetListGroupByCode(DB, code);
			if (id > 0)
				return id;
			baseListGroup group = new baseListGroup(DB, "CZ");
			group.Code = code;
			group.Name = name;
			group.ValidFrom = DateTime.Now;
			group.ValidTo = new DateTime(2999, 1, 1);
			return baseException.MinusCheck(group.Save(), group);
		}

		/// <summary>
		/// ID položky číselníku s daným kódem ve skupině; není-li, založí ji
		/// </summary>
		static long EnsureList(DBLib DB, long idListGroup, string code, string name, long orderNum)
		{
			long id = baseList.GetIdByCode(DB, code, idListGroup);
			if (id > 0)
				return id;
			baseList list = new baseList(DB, "CZ");
			list.IdListGroup = idListGroup;
			list.Code = code;
			list.Name = name;
			list.OrderNum = orderNum;
			list.ValidFrom = DateTime.Now;
			list.ValidTo = new DateTime(2999, 1, 1);
			return baseException.MinusCheck(list.Save(), list);
		}
	}
}
