/*
 * Exercises the save and load cycle of library objects against the shared test database. Saving a
 * new object returns a positive id, loading by that id restores its fields, and saving an
 * unchanged object returns 0. The tests also cover a forced id, the -1001 result of a failed save,
 * a save inside a transaction the caller opened, and loading with a missing or zero id.
 */
using System;
using System.Data;
using cz.belletix.isor.BaseObjects;
using Xunit;
using static BaseObjects.Tests.TestDb;

namespace BaseObjects.Tests
{
	/// <summary>Save and load an object</summary>
	public class SaveLoadTests
	{
		[Fact]
		public void SavedObjectLoadsBackAndKeepsItsIdOnUpdate()
		{
			long idGroup = ListGroup(NewCode("G"), null).ID;
			DateTime from = new DateTime(2020, 5, 6, 7, 8, 9);
			baseList list = new baseList(DB, "CZ");
			list.IdListGroup = idGroup;
			list.Code = NewCode("L");
			list.Name = "Seznam";
			list.OrderNum = 7;
			list.ValidFrom = from;
			list.ValidTo = Forever;
			long id = list.Save();
			Assert.True(id > 0);

			baseList loaded = new baseList(DB, "CZ", id);
			Assert.Equal(id, loaded.ID);
			Assert.Equal(idGroup, loaded.IdListGroup);
			Assert.Equal(list.Code, loaded.Code);
			Assert.Equal("Seznam", loaded.Name);
			Assert.Equal(7, loaded.OrderNum);
			Assert.Equal(from, loaded.ValidFrom);
			Assert.Equal(Forever, loaded.ValidTo);
			Assert.Equal(0, loaded.Save());

			loaded.Code = NewCode("L");
			// A changed object updates its own row, so Save returns the existing id rather than a
			// new one.
			Assert.Equal(id, loaded.Save());
			Assert.Equal(0, loaded.Save());
			Assert.Equal(loaded.Code, new baseList(DB, "CZ", id).Code);

			DataTable logs = baseLog.GetObjectLogs(DB, id);
			// Two log entries are expected, one for the insert and one for the update; saves that
			// returned 0 add none.
			Assert.Equal(2, logs.Select("OPERATION = 'Uložení List'").Length);
		}

		[Fact]
		public void ForcedIdIsTheSavedId()
		{
			// Taking the id from the generator means no row uses it yet.
			long id = DB.IdGen("PROPERTY", "baseProperty");
			baseProperty property = new baseProperty(DB, "CZ");
			property.Code = NewCode("P");
			property.DataType = "S";
			property.SetForceID(id);
			Assert.Equal(id, property.Save());
			Assert.Equal(property.Code, new baseProperty(DB, "CZ", id).Code);
		}

		[Fact]
		public void FailedSaveReturnsMinus1001AndKeepsTheError()
		{
			baseProperty property = new baseProperty(DB, "CZ");
			property.DataType = "S"; // CODE may not be NULL
			Assert.Equal(-1001, property.Save());
			Assert.NotNull(property.LastError);
		}

		[Fact]
		public void SaveInsideAnOpenTransactionLeavesTheCommitToItsOwner()
		{
			string code = NewCode("P");
			Assert.True(DB.BeginTransaction());
			// The second begin returns false while one is open, so the save below must not commit;
			// the rollback then removes the property.
			Assert.False(DB.BeginTransaction());
			Assert.True(Property(code, "S").ID > 0);
			DB.RollbackTransaction();
			Assert.Equal(-1, baseProperty.GetIdPropertyByCode(DB, code));
		}

		[Fact]
		public void LoadOfAMissingIdThrowsAndNoIdReadsNothing()
		{
			// A freshly generated id has no row yet, so loading it throws.
			Assert.ThrowsAny<Exception>(() => new baseList(DB, "CZ", DB.IdGen("LIST", "baseList")));
			baseList none = new baseList(DB, "CZ", 0);
			Assert.Null(none.Code);
			Assert.Equal(0, none.ID);
		}
	}
}
