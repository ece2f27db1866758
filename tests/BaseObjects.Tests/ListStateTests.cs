/*
 * Tests of list groups read as a tree, of lists within a group, of object states and of generated
 * object codes. A state is a list item of a group. SetState(code) takes the item from the group
 * STATES, which States ensures exists. SetState(code, group) takes it from the group named by its
 * second argument. Tests share one database, so they locate their own rows by position or code
 * rather than assuming nothing else is there.
 */
using System;
using System.Data;
using System.Linq;
using cz.belletix.isor.BaseObjects;
using Xunit;
using static BaseObjects.Tests.TestDb;

namespace BaseObjects.Tests
{
	/// <summary>Code lists, states and object codes</summary>
	public class ListStateTests
	{
		[Fact]
		public void ListGroupsComeAsATreeWithTheirLevels()
		{
			// Two levels under the root plus a second child. A depth-first listing is expected:
			// root, child, grandchild, sibling, with levels 0, 1, 2, 1 in the first column.
			baseListGroup root = ListGroup(NewCode("R"), null);
			baseListGroup child = ListGroup(NewCode("C"), root.ID);
			baseListGroup grandchild = ListGroup(NewCode("GC"), child.ID);
			baseListGroup sibling = ListGroup(NewCode("S"), root.ID);

			DataTable dt = root.GetListGroups("CZ", false);
			string[] codes = LanguageNameTests.Codes(dt);
			// Groups from other tests may come before the root, so the expected four rows are
			// taken from the root's position onward.
			int at = Array.IndexOf(codes, root.Code);
			Assert.Equal(new[] { root.Code, child.Code, grandchild.Code, sibling.Code }, codes.Skip(at).Take(4));
			Assert.Equal(new[] { 0L, 1L, 2L, 1L }, dt.Rows.Cast<DataRow>().Skip(at).Take(4).Select(r => Convert.ToInt64(r[0])));
			Assert.Equal(grandchild.Name, dt.Rows[at + 2]["NAME"]);

			// The third argument leaves out the child together with its whole subtree; the sibling
			// stays.
			codes = LanguageNameTests.Codes(root.GetListGroups("CZ", false, child.Code));
			Assert.DoesNotContain(child.Code, codes);
			Assert.DoesNotContain(grandchild.Code, codes);
			Assert.Contains(sibling.Code, codes);

			// Once ended, the sibling is listed only when the second argument is true.
			Assert.Equal(sibling.ID, sibling.EndListGroup(0));
			Assert.DoesNotContain(sibling.Code, LanguageNameTests.Codes(root.GetListGroups("CZ", false)));
			Assert.Contains(sibling.Code, LanguageNameTests.Codes(root.GetListGroups("CZ", true)));
		}

		[Fact]
		public void ListsOfAGroupAndTheirLookUps()
		{
			baseListGroup group = ListGroup(NewCode("G"), null);
			// An empty group reports 0 as its highest order number. After two lists, 5 comes from
			// the ended list, so ended lists still count.
			Assert.Equal(0, baseListGroup.GetListGroupMaxOrdernum(DB, group.ID));
			baseList first = List(group.ID, NewCode("A"), 3);
			baseList ended = List(group.ID, NewCode("B"), 5);
			Assert.Equal(ended.ID, ended.EndList(0));

			Assert.Equal(5, baseListGroup.GetListGroupMaxOrdernum(DB, group.ID));
			Assert.Equal(group.ID, baseListGroup.GetListGroupByCode(DB, group.Code));
			Assert.Equal(first.ID, baseList.GetIdByCode(DB, first.Code, group.ID));
			Assert.Equal(first.ID, baseList.GetIdByCodeCode(DB, first.Code, group.Code));
			// Each lookup gives -1 for a code in the wrong group, for an unknown code, or for an
			// unknown group.
			Assert.Equal(-1, baseList.GetIdByCode(DB, first.Code, group.ID + 1));
			Assert.Equal(-1, baseList.GetIdByCodeCode(DB, "??", group.Code));
			Assert.Equal(-1, baseListGroup.GetListGroupByCode(DB, "??"));

			// GetValidLists omits the ended list, while GetAllLists keeps both, with names.
			Assert.Equal(new[] { first.Code }, LanguageNameTests.Codes(group.GetValidLists()));
			DataTable all = group.GetAllLists();
			Assert.Equal(2, all.Rows.Count);
			Assert.Equal(ended.Name, all.Select("CODE = '" + ended.Code + "'")[0]["NAME"]);
		}

		[Fact]
		public void StatesFollowEachOther()
		{
			long idStates = States();
			string newCode = NewCode("N"), doneCode = NewCode("D");
			List(idStates, newCode, 1);
			baseList done = List(idStates, doneCode, 2);
			TestObject item = LoadedObject();

			long idNew = item.SetState(newCode);
			// Repeating the current state, even with its code in lower case, returns the same
			// state record instead of adding one.
			Assert.Equal(idNew, item.SetState(newCode.ToLower()));
			Assert.Equal(newCode, item.GetObjectStateCode());
			long idDone = item.SetState(doneCode);
			Assert.NotEqual(idNew, idDone);
			Assert.Equal(doneCode, item.GetObjectStateCode());
			Assert.Equal(done.Name, item.GetObjectStateName());
			// Moving to DONE ends the NEW record, so its ValidTo is already in the past.
			Assert.True(new baseObjectState(DB, "CZ", idNew).ValidTo < DateTime.Now);

			baseObjectState state = new baseObjectState(DB, "CZ");
			// LoadByIdObject loads the current state, and IdStateType holds the ID of its list
			// item. Both code lookups resolve to that same ID, and an unknown code gives -1.
			Assert.True(state.LoadByIdObject(item.ID));
			Assert.Equal(idDone, state.ID);
			Assert.Equal(done.ID, state.IdStateType);
			Assert.Equal(done.ID, baseObjectState.GetIdStateByCode(DB, doneCode));
			Assert.Equal(done.ID, new baseObjectState(DB, "CZ").SetIdStateType(doneCode));
			Assert.Equal(-1, baseObjectState.GetIdStateByCode(DB, "??"));
		}

		[Fact]
		public void StatesOfAnotherGroupAndUnknownCodes()
		{
			baseListGroup group = ListGroup(NewCode("G"), null);
			baseList open = List(group.ID, NewCode("O"), 1);
			baseList closed = List(group.ID, NewCode("C"), 2);
			TestObject item = LoadedObject();

			// This group is not STATES, so SetState without a group fails for its codes. An
			// unknown code fails both before and after the object has a state.
			Assert.ThrowsAny<Exception>(() => item.SetState(open.Code));
			Assert.ThrowsAny<Exception>(() => item.SetState("??", group.Code));
			long idOpen = item.SetState(open.Code, group.Code);
			Assert.Equal(idOpen, item.SetState(open.Code, group.Code));
			Assert.NotEqual(idOpen, item.SetState(closed.Code, group.Code));
			Assert.Equal(closed.Code, item.GetObjectStateCode());
			Assert.Equal(closed.Name, item.GetObjectStateName("CZ"));
			Assert.ThrowsAny<Exception>(() => item.SetState("??", group.Code));
		}

		[Fact]
		public void EachCallGivesANewObjectCode()
		{
			TestObject item = LoadedObject();
			string first = item.GenNewObjectCode("AB", 8);
			string second = baseObject.GenNewObjectCode(DB, "AB", 8);
			Assert.NotEqual(first, second);
			// The prefix plus digits makes up the full length: "AB" and six digits give 8
			// characters. Two consecutive calls, one on an instance and one static, must differ.
			Assert.All(new[] { first, second }, code => Assert.Matches("^AB[0-9]{6}$", code));
		}

		/// <summary>The list group STATES, which SetState(code) uses</summary>
		internal static long States()
		{
			// An existing STATES group is reused; the group is created only when the lookup finds
			// none.
			long id = baseListGroup.GetListGroupByCode(DB, "STATES");
			return id > 0 ? id : ListGroup("STATES", null).ID;
		}
	}
}
