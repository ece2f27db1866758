/*
 * Xunit tests of languages and of object names per language, run against the database that the
 * static TestDb import supplies. Each test saves its own records under codes from NewCode, reads
 * them back through loads, code lookups and language lists, and compares the result with what it
 * saved.
 */
using System;
using System.Data;
using System.Linq;
using cz.belletix.isor.BaseObjects;
using Xunit;
using static BaseObjects.Tests.TestDb;

namespace BaseObjects.Tests
{
	/// <summary>Languages and names of objects</summary>
	public class LanguageNameTests
	{
		[Fact]
		public void LanguageLoadsByCodeWithItsNames()
		{
			// The language keeps its Czech name, while SetName with the language's own code stores
			// a name of the language in itself, which Load then exposes as SelfName.
			baseLanguage saved = Language(NewCode("E"), "Angličtina", false);
			baseObject.SetName(DB, saved.Code, saved.ID, "English", 0, 0);

			baseLanguage language = new baseLanguage(DB, "CZ");
			Assert.True(language.Load(saved.Code));
			Assert.Equal(saved.ID, language.ID);
			Assert.Equal("Angličtina", language.Name);
			Assert.Equal("English", language.SelfName);
			Assert.Equal(saved.ID, baseLanguage.GetIdLanguageByCode(DB, saved.Code));
		}

		[Fact]
		public void LanguageIdByCodeIsMinusOneForNoneOrSeveral()
		{
			// The lookup gives -1 both when no language has the code and when two saved languages
			// share it.
			string code = NewCode("D");
			Assert.Equal(-1, baseLanguage.GetIdLanguageByCode(DB, code));
			Language(code, "Jeden", false);
			Language(code, "Druhý", false);
			Assert.Equal(-1, baseLanguage.GetIdLanguageByCode(DB, code));
		}

		[Fact]
		public void FailedSaveLeavesTheCallersTransactionOpen()
		{
			// The property save and the failing language save share one open transaction. Save
			// reports the missing code as -1001 without ending that transaction, so the commit
			// below still keeps the property.
			Assert.True(DB.BeginTransaction());
			baseProperty kept = Property(NewCode("P"), "S");
			baseLanguage noCode = new baseLanguage(DB, "CZ");
			noCode.Name = "Bez kódu";
			Assert.Equal(-1001, noCode.Save());
			DB.CommitTransaction();
			Assert.Equal(kept.ID, baseProperty.GetIdPropertyByCode(DB, kept.Code));
		}

		[Fact]
		public void EndedLanguageIsOnlyAmongAllLanguages()
		{
			baseLanguage language = Language(NewCode("X"), "Končící", false);
			// Ending returns the language ID. The language then stays in GetAllLanguages, with its
			// name, but drops out of GetValidLanguages.
			Assert.Equal(language.ID, language.EndLanguage(0));
			Assert.Contains(language.Code, Codes(language.GetAllLanguages("CZ")));
			Assert.DoesNotContain(language.Code, Codes(language.GetValidLanguages("CZ")));
			Assert.Equal("Končící", language.GetAllLanguages("CZ").Select("CODE = '" + language.Code + "'")[0]["NAME"]);
		}

		[Fact]
		public void ObjectNamesInLanguagesLeaveOutExcludedAndListSystemLanguagesFirst()
		{
			baseLanguage system = Language(NewCode("S"), "Systémový", true);
			baseLanguage other = Language(NewCode("O"), "Jiný", false);
			baseLanguage excluded = Language(NewCode("V"), "Vynechaný", false);
			baseListGroup group = ListGroup(NewCode("G"), null);
			baseObject.SetName(DB, other.Code, group.ID, "Jméno v jiném", 0, 0);

			// The exclusion list also holds "??", a code that no language has, and the result must
			// come out unaffected.
			DataTable dt = other.GetObjectNamesInLanguages(group.ID, new[] { excluded.Code, "??" });
			string[] codes = Codes(dt);
			Assert.DoesNotContain(excluded.Code, codes);
			Assert.True(Array.IndexOf(codes, system.Code) < Array.IndexOf(codes, other.Code));
			string[] flags = dt.Rows.Cast<DataRow>().Select(r => r["ISSYSTEM"].ToString()).ToArray();
			// The last Y flag must come before the first N flag, so every system language is
			// listed ahead of the others.
			Assert.True(Array.LastIndexOf(flags, "Y") < Array.IndexOf(flags, "N"));
			Assert.Equal("Jméno v jiném", dt.Rows[Array.IndexOf(codes, other.Code)]["OBJECTNAME"]);
			Assert.Equal(group.Name, dt.Rows[Array.IndexOf(codes, "CZ")]["OBJECTNAME"]);
		}

		[Fact]
		public void SetNameNamesRenamesAndEnds()
		{
			baseListGroup group = ListGroup(NewCode("G"), null);
			// A second SetName in the same language returns the same name record ID, so renaming
			// updates that record instead of adding one. An empty name then ends it: the name
			// reads as "", there are no names left, and LoadByIdObject finds nothing.
			long idObjectName = group.SetName("První", 0);
			Assert.Equal("První", group.GetObjectName());
			Assert.Equal(idObjectName, group.SetName("Druhé", 0));
			Assert.Equal("Druhé", group.GetObjectName("CZ"));
			Assert.Equal("Druhé", group.GetAllNames().Rows[0]["NAME"]);

			baseObjectName objectName = new baseObjectName(DB, "CZ");
			Assert.True(objectName.LoadByIdObject(group.ID));
			Assert.Equal(idObjectName, objectName.ID);
			Assert.Equal(baseLanguage.GetIdLanguageByCode(DB, "CZ"), objectName.IdLanguage);
			Assert.Equal("Druhé", new baseName(DB, "CZ", objectName.IdName).Name);

			group.SetName("", 0);
			Assert.Equal("", group.GetObjectName());
			Assert.Equal(0, group.GetAllNames().Rows.Count);
			Assert.False(objectName.LoadByIdObject(group.ID));
		}

		internal static string[] Codes(DataTable dt)
		{
			// Values of the CODE column of each row as strings, in row order. The other test
			// classes reuse this helper.
			return dt.Rows.Cast<DataRow>().Select(r => r["CODE"].ToString()).ToArray();
		}
	}
}
