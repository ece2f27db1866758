using System;
using cz.belletix.db;
using cz.belletix.isor.BaseObjects;
using Xunit;

// All tests share one connection to one database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BaseObjects.Tests
{
	/// <summary>
	/// The database that sql/setup-db.sh makes, with the language CZ, and the objects that the tests build on.
	/// </summary>
	public static class TestDb
	{
		public static readonly DateTime Forever = new DateTime(2999, 1, 1);
		public static readonly DBLib DB = new DBLib(Environment.GetEnvironmentVariable("ISOR_DB_CONNECTION")
			?? "Server=127.0.0.1;Port=3306;Database=isor;User ID=isor;Password=isor");

		static TestDb()
		{
			if (baseLanguage.GetIdLanguageByCode(DB, "CZ") <= 0)
				Language("CZ", "Čeština", true);
		}

		/// <summary>A code that no other test uses</summary>
		public static string NewCode(string prefix)
		{
			return baseObject.GenNewObjectCode(DB, prefix, 10);
		}

		public static baseLanguage Language(string code, string name, bool isSystem)
		{
			baseLanguage language = new baseLanguage(DB, "CZ");
			language.Code = code;
			language.Name = name;
			language.IsSystemBool = isSystem;
			language.ValidFrom = DateTime.Now;
			language.ValidTo = Forever;
			Assert.True(language.Save() > 0);
			return language;
		}

		public static baseListGroup ListGroup(string code, long? idOver)
		{
			baseListGroup group = new baseListGroup(DB, "CZ");
			group.Code = code;
			group.Name = "Skupina " + code;
			group.IdListGroupOver = idOver;
			group.ValidFrom = DateTime.Now;
			group.ValidTo = Forever;
			Assert.True(group.Save() > 0);
			return group;
		}

		public static baseList List(long idListGroup, string code, long orderNum)
		{
			baseList list = new baseList(DB, "CZ");
			list.IdListGroup = idListGroup;
			list.Code = code;
			list.Name = "Položka " + code;
			list.OrderNum = orderNum;
			list.ValidFrom = DateTime.Now;
			list.ValidTo = Forever;
			Assert.True(list.Save() > 0);
			return list;
		}

		/// <summary>A saved object, loaded back from the database</summary>
		public static TestObject LoadedObject()
		{
			long id = List(ListGroup(NewCode("G"), null).ID, NewCode("O"), 0).ID;
			return new TestObject(id);
		}

		public static baseProperty Property(string code, string dataType)
		{
			baseProperty property = new baseProperty(DB, "CZ");
			property.Code = code;
			property.Name = "Vlastnost " + code;
			property.DataType = dataType;
			property.ValidFrom = DateTime.Now;
			property.ValidTo = Forever;
			Assert.True(property.Save() > 0);
			return property;
		}
	}

	/// <summary>An object of a program that uses the library, with the library's protected members at hand</summary>
	public class TestObject : baseList
	{
		public TestObject(long id) : base(TestDb.DB, "CZ", id) { }

		public new long EndValue(string propertyCode)
		{
			return base.EndValue(propertyCode);
		}
	}
}
