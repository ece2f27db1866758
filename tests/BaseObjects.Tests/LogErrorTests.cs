/*
 * Tests of object log records, of baseException codes and messages, of the check helpers, of
 * recording an exception for an object, and of replacing DBNull values in a DataSet.
 */
using System;
using System.Data;
using cz.belletix.isor.BaseObjects;
using Xunit;
using static BaseObjects.Tests.TestDb;

namespace BaseObjects.Tests
{
	/// <summary>The log, errors and DBNull replacement</summary>
	public class LogErrorTests
	{
		[Fact]
		public void LogRowsComeNewestFirst()
		{
			TestObject item = LoadedObject();
			// SetLog takes operation, user, note and result, and CreateLog also takes a log place.
			// The IDs grow with each record.
			long first = item.SetLog("Operace", 5, "první", 1);
			long second = item.SetLog("Operace", 5, "druhá", 2);
			long created = baseLog.CreateLog(DB, item.ID, "Jiná operace", 6, 7, "poznámka", 3);
			Assert.True(first > 0 && second > first && created > second);

			baseLog log = new baseLog(DB, "CZ");
			// Load by object and operation picks the newest matching record, and GetObjectLogs
			// lists newest first.
			Assert.True(log.Load(item.ID, "Operace"));
			Assert.Equal(second, log.ID);
			Assert.Equal("druhá", log.Note);
			Assert.Equal(5, log.IdUser);
			Assert.Equal(2, log.Result);
			Assert.False(new baseLog(DB, "CZ").Load(item.ID, "??"));

			log = new baseLog(DB, "CZ", created);
			Assert.Equal(item.ID, log.Id0);
			Assert.Equal(7, log.IdLogPlace);

			DataTable logs = baseLog.GetObjectLogs(DB, item.ID);
			Assert.Equal(new object[] { created, second, first }, new[] { logs.Rows[0]["IDLOG"], logs.Rows[1]["IDLOG"], logs.Rows[2]["IDLOG"] });
		}

		[Fact]
		public void ErrorTableGivesTheTextOfACode()
		{
			// The constructor itself throws. A known code takes its text from the error table, and
			// an unknown one gives "Nedefinovaná chyba (code)".
			baseException known = Assert.Throws<baseException>(() => new baseException(-1010, null));
			Assert.Equal("NO UPDATE", known.Message);
			Assert.Equal(-1010, known.RetId);
			baseException unknown = Assert.Throws<baseException>(() => new baseException(-5, null));
			Assert.Equal("Nedefinovaná chyba (-5)", unknown.Message);
			Assert.Equal(-5, unknown.RetId);
		}

		[Fact]
		public void ChecksPassGoodValuesAndThrowOnBadOnes()
		{
			// MinusCheck passes 0 and throws a negative value with that value as RetId.
			// MinusZeroCheck rejects 0 as -1000, with the message "text (code) " including a
			// trailing space. BoolCheck turns false into -1, and ReturnCheck turns a mismatch into
			// -1020.
			Assert.Equal(0, baseException.MinusCheck(0, null));
			Assert.Equal(-3, Assert.Throws<baseException>(() => baseException.MinusCheck(-3, null)).RetId);
			Assert.Equal(4, baseException.MinusZeroCheck(4, "", null));
			baseException zero = Assert.Throws<baseException>(() => baseException.MinusZeroCheck(0, "nula", null));
			Assert.Equal(-1000, zero.RetId);
			Assert.Equal("nula (-1000) ", zero.Message);
			Assert.True(baseException.BoolCheck(true, null));
			Assert.Equal(-1, Assert.Throws<baseException>(() => baseException.BoolCheck(false, null)).RetId);
			Assert.Equal(2, baseException.ReturnCheck(2, 2, null));
			Assert.Equal(-1020, Assert.Throws<baseException>(() => baseException.ReturnCheck(1, 2, null)).RetId);
		}

		[Fact]
		public void ExceptionOfAnObjectIsRecordedOutsideTheFailedTransaction()
		{
			TestObject item = LoadedObject();
			string code = NewCode("P");
			// The property is saved inside an open transaction. After the object's MinusCheck
			// throws, the property is gone, yet one ID_EXCEPTION row for the object remains with
			// the message and value. Unlike a Save that returns an error code, this path does not
			// leave the caller's transaction in force.
			DB.BeginTransaction();
			Property(code, "S");
			Assert.Throws<baseException>(() => item.MinusCheck(-7, "Chyba"));
			Assert.Equal(-1, baseProperty.GetIdPropertyByCode(DB, code));

			DataTable dt = DB.GetDataTable("SELECT * FROM ID_EXCEPTION WHERE ID0 = " + item.ID, null);
			Assert.Equal(1, dt.Rows.Count);
			Assert.Equal("Chyba (-7) ", dt.Rows[0]["MESSAGE"]);
			Assert.Equal(-7L, dt.Rows[0]["RETVALUE"]);
		}

		[Fact]
		public void DBNullsGetTheDefaultsOfTheirColumnTypes()
		{
			DataTable dt = new DataTable();
			foreach (Type type in new[] { typeof(string), typeof(DateTime), typeof(int), typeof(long), typeof(decimal), typeof(char), typeof(double) })
				dt.Columns.Add(type.Name, type);
			// One row with every column null. The expected replacements are "" for string,
			// MinValue for DateTime, int, long and char, and -1 for decimal, while double stays
			// DBNull. No database is needed, so null is passed for it.
			dt.Rows.Add(dt.NewRow());
			DataSet ds = new DataSet();
			ds.Tables.Add(dt);

			new baseList(null, "CZ").ReplaceDBNulls(ds);
			Assert.Equal(new object[] { "", DateTime.MinValue, int.MinValue, long.MinValue, -1m, char.MinValue, DBNull.Value }, dt.Rows[0].ItemArray);
		}
	}
}
