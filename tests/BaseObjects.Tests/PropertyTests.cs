/*
 * Tests of properties, of property values of an object and of properties allowed for an object.
 * Values are set by property code. The column a value lands in depends on the property's data
 * type. Reloading the object through new TestObject(id) checks what the database holds.
 */
using System;
using System.Data;
using System.Linq;
using cz.belletix.isor.BaseObjects;
using Xunit;
using static BaseObjects.Tests.TestDb;

namespace BaseObjects.Tests
{
	/// <summary>Properties, property values and allowed properties</summary>
	public class PropertyTests
	{
		[Fact]
		public void PropertyLoadsBackAndEnds()
		{
			baseProperty saved = Property(NewCode("P"), "N");
			// A property round-trips by code, keeping its name and data type. Once ended, it is
			// listed only among all properties, and an unknown code gives -1.
			baseProperty property = new baseProperty(DB, "CZ", baseProperty.GetIdPropertyByCode(DB, saved.Code));
			Assert.Equal(saved.ID, property.ID);
			Assert.Equal(saved.Name, property.Name);
			Assert.Equal("N", property.DataType);

			Assert.Equal(saved.ID, property.EndProperty(0));
			Assert.Contains(saved.Code, LanguageNameTests.Codes(baseProperty.GetAllProperties(DB, "CZ")));
			Assert.DoesNotContain(saved.Code, LanguageNameTests.Codes(baseProperty.GetValidProperties(DB, "CZ")));
			Assert.Equal(-1, baseProperty.GetIdPropertyByCode(DB, "??"));
		}

		[Fact]
		public void ValueIsSetUpdatedAndEnded()
		{
			string code = Property(NewCode("P"), "S").Code;
			TestObject item = LoadedObject();
			Assert.False(basePropertyValue.ExistPropertyValueForObject(DB, item.ID, code));
			long id = item.SetValue(code, "první", 0);
			Assert.True(id > 0);
			// Setting the value again updates the same record, which keeps its ID.
			Assert.Equal(id, item.SetValue(code, "druhá", 0));

			// A fresh instance reads the value back from the database instead of reusing the first
			// one.
			item = new TestObject(item.ID);
			Assert.True(item.ExistValue(code));
			Assert.Equal("druhá", item.GetValue(code).StringValue);
			Assert.Equal(id, item.GetValue(code).ID);
			Assert.Equal(new[] { code }, item.GetPropertyList());
			Assert.Equal("druhá", item.GetPropertyValues().Rows[0]["StringValue"]);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM PROPERTYVALUE WHERE ID0 = " + item.ID));
			Assert.True(basePropertyValue.ExistPropertyValueForObject(DB, item.ID, code));
			basePropertyValue value = new basePropertyValue(DB, "CZ");
			Assert.True(value.Load(item.ID, code));
			Assert.Equal(id, value.ID);

			Assert.Equal(id, item.EndValue(code));
			item = new TestObject(item.ID);
			Assert.False(item.ExistValue(code));
			Assert.Null(item.GetValue(code));
			// EndValue keeps the row, so the count stays 1, but the value no longer counts as
			// existing, and GetValue returns null.
			Assert.Equal(1, Count("SELECT COUNT(*) FROM PROPERTYVALUE WHERE ID0 = " + item.ID));

			// A list saved by the helper, and not loaded again, can still set and read a value.
			baseList unloaded = List(item.IdListGroup, NewCode("O"), 0);
			Assert.True(unloaded.SetValue(code, "nová", 0) > 0);
			Assert.Equal("nová", unloaded.GetValue(code).StringValue);
		}

		[Fact]
		public void EachDataTypeHasItsOwnColumn()
		{
			TestObject item = LoadedObject();
			DateTime date = new DateTime(2021, 2, 3, 4, 5, 6);
			byte[] blob = { 1, 2, 3 };
			// Data type codes with values for the columns checked below: S StringValue, T
			// TextValue, N NumberValue, D DateValue, B BlobValue and L IdList.
			object[][] cases = {
				new object[] { "S", "řetězec" }, new object[] { "T", "dlouhý text" }, new object[] { "N", 12.5m },
				new object[] { "D", date }, new object[] { "B", blob }, new object[] { "L", 42L } };
			foreach (object[] c in cases)
				item.SetValue(Property(NewCode("P" + c[0]), (string)c[0]).Code, c[1], 0);

			item = new TestObject(item.ID);
			// Each property code starts with "P" and its type letter, so that prefix picks the
			// single property of each case on this object.
			basePropertyValue[] values = cases.Select(c => item.GetValue(item.GetPropertyList().Single(p => p.StartsWith("P" + c[0])))).ToArray();
			Assert.Equal("řetězec", values[0].StringValue);
			Assert.Equal("dlouhý text", values[1].TextValue);
			Assert.Equal(12.5m, values[2].NumberValue);
			Assert.Equal(date, values[3].DateValue);
			Assert.Equal(blob, values[4].BlobValue);
			Assert.Equal(42L, values[5].IdList);
			// A value fills only the column of its type; the other columns stay null.
			Assert.Null(values[0].TextValue);
			Assert.Null(values[1].StringValue);
			Assert.Null(values[2].DateValue);

			// An unknown data type code throws.
			Assert.ThrowsAny<Exception>(() => item.SetValueObject(new basePropertyValue(DB, "CZ"), "X", "x"));
		}

		[Fact]
		public void ValuesOfSeveralObjects()
		{
			string code = Property(NewCode("P"), "S").Code;
			TestObject first = LoadedObject(), second = LoadedObject(), third = LoadedObject();
			first.SetValue(code, "a", 0);
			second.SetValue(code, "b", 0);
			third.SetValue(code, "c", 0);

			DataTable dt = baseObject.GetObjectsPropertyValues(DB, new[] { first.ID, second.ID });
			// Only the two requested objects come back. Their order is not assumed, hence the
			// sort. An empty ID array gives an empty table.
			Assert.Equal(new[] { "a", "b" }, dt.Rows.Cast<DataRow>().Select(r => r["STRINGVALUE"].ToString()).OrderBy(v => v));
			Assert.Equal(code, dt.Rows[0]["CODE"]);
			Assert.Empty(baseObject.GetObjectsPropertyValues(DB, new long[0]).Rows);

			basePropertyValue far = new basePropertyValue(DB, "CZ");
			far.SetIdProperty(code);
			// An ID0 above 5000000000 lies beyond the 32-bit integer range. It must still be saved
			// and found by GetObjectsPropertyValues.
			far.Id0 = 5000000000L + first.ID;
			far.StringValue = "d";
			far.ValidFrom = DateTime.Now;
			far.ValidTo = Forever;
			Assert.True(far.Save() > 0);
			Assert.Equal("d", baseObject.GetObjectsPropertyValues(DB, new[] { far.Id0 }).Rows[0]["STRINGVALUE"]);
		}

		[Fact]
		public void AllowedPropertyIsAddedOnceAndEnded()
		{
			baseProperty property = Property(NewCode("P"), "S");
			TestObject item = LoadedObject();
			long id = item.AddAllowedProperty(property.Code, 0);
			Assert.True(id > 0);
			// Adding the same allowed property again returns the existing record.
			Assert.Equal(id, item.AddAllowedProperty(property.Code, 0));

			DataTable allowed = item.GetAllowedProperties();
			Assert.Equal(1, allowed.Rows.Count);
			Assert.Equal(id, allowed.Rows[0]["IDALLOWEDPROPERTY"]);
			Assert.Equal(property.Code, allowed.Rows[0]["CODE"]);
			Assert.Equal(property.Name, allowed.Rows[0]["NAME"]);

			// Ending removes the property from the allowed list and writes one log record with the
			// operation 'ukončení vlastnosti'. Adding the property again then creates a new
			// record. An unknown code throws both when adding and when ending.
			item.EndAllowedProperty(property.Code, 0);
			Assert.Equal(0, item.GetAllowedProperties().Rows.Count);
			Assert.Single(baseLog.GetObjectLogs(DB, item.ID).Select("OPERATION = 'ukončení vlastnosti'"));
			Assert.NotEqual(id, item.AddAllowedProperty(property.Code, 0));

			Assert.ThrowsAny<Exception>(() => item.AddAllowedProperty("??", 0));
			Assert.ThrowsAny<Exception>(() => item.EndAllowedProperty("??", 0));
		}

		internal static long Count(string sql)
		{
			// Scalar result of the SQL as a long, through DB.GetLongResult.
			return DB.GetLongResult(sql, null);
		}
	}
}
