/*
 * Tests of role types and of relationships between objects, with role types looked up by code
 * within a role type group. The side argument tells where the object stands in the link. With 0
 * the object is ID0 and the other object ID1, with 1 it is the reverse, and 2 overflows.
 */
using System;
using System.Data;
using cz.belletix.isor.BaseObjects;
using Xunit;
using static BaseObjects.Tests.TestDb;

namespace BaseObjects.Tests
{
	/// <summary>Role types and relationships</summary>
	public class RelationshipTests
	{
		/// <summary>
		/// Name of the role type group that every relationship call here passes.
		/// </summary>
		private const string cGroup = "ObjectRoleGroup";

		[Fact]
		public void LinkIsMadeMovedAndEnded()
		{
			string role = RoleType().Code;
			TestObject a = LoadedObject(), b = LoadedObject(), c = LoadedObject();
			long id = a.NewIdToRelationship(0, b.ID, role, cGroup);
			Assert.Equal(id, a.GetRelationships(0, role, cGroup).Rows[0]["IDRELATIONSHIPROLE"]);
			// a linked at side 0 is ID0, so b, seen from side 1, finds a as ID0.
			Assert.Equal(a.ID, b.GetRelationships(1, role, cGroup).Rows[0]["ID0"]);

			// SetIdToRelationship moves the existing link to c under the same ID, so b is no
			// longer linked.
			Assert.Equal(id, a.SetIdToRelationship(0, c.ID, role, cGroup));
			Assert.Equal(c.ID, new baseRelationship(DB, "CZ", id).Id1);
			Assert.Equal(0, b.GetRelationships(1, role, cGroup).Rows.Count);

			// Ending by side and role returns 1 here. The ended link is then not loaded as valid,
			// but Load with true still finds it, with ValidTo in the past.
			Assert.Equal(1, a.EndRelationship(0, role, cGroup));
			baseRelationship link = new baseRelationship(DB, "CZ");
			Assert.False(link.Load(0, a.ID, role, cGroup));
			Assert.True(link.Load(a.ID, c.ID, link.SetRoleType(role, cGroup), true));
			Assert.True(link.ValidTo < DateTime.Now);

			// The old link is ended, so linking b at side 1 to c makes a new link, with c as ID0.
			long idNew = b.SetIdToRelationship(1, c.ID, role, cGroup);
			Assert.NotEqual(id, idNew);
			Assert.Equal(c.ID, c.GetRelationships(0, role, cGroup).Rows[0]["ID0"]);
			// Ending by the pair and role type ID returns the link ID. With false, Load no longer
			// finds the link, and a second ending returns 0.
			Assert.Equal(idNew, b.EndRelationship(c.ID, b.ID, link.IdRoleType));
			Assert.False(link.Load(c.ID, b.ID, link.IdRoleType, false));
			Assert.Equal(0, b.EndRelationship(c.ID, b.ID, link.IdRoleType));

			// Side 2 throws OverflowException in each of the three calls.
			Assert.Throws<OverflowException>(() => a.GetRelationships(2, role, cGroup));
			Assert.Throws<OverflowException>(() => a.NewIdToRelationship(2, b.ID, role, cGroup));
			Assert.Throws<OverflowException>(() => link.Load(2, a.ID, role, cGroup));
		}

		[Fact]
		public void RoleTypeLoadsBackAndAddsLinksOnce()
		{
			baseRoleType saved = RoleType();
			// A role type is found by code only within its group: group 2 gives -1, and so does an
			// unknown group name.
			long idRoleType = baseRoleType.GetIdRoleTypeByCodeAndGroup(DB, saved.Code, 1);
			baseRoleType roleType = new baseRoleType(DB, "CZ", idRoleType);
			Assert.Equal(saved.ID, roleType.ID);
			Assert.Equal(saved.Name, roleType.Name);
			Assert.Equal(1, roleType.IdRoleTypeGroup);
			Assert.Equal(-1, baseRoleType.GetIdRoleTypeByCodeAndGroup(DB, saved.Code, 2));
			Assert.Equal(-1, new baseRelationship(DB, "CZ").SetRoleType(saved.Code, "??"));

			// With false, the call returns the existing link for the same pair and role. With
			// true, it always adds a new one.
			long id = baseRoleType.AddRelationShipRole(DB, 11, 12, saved.Code, 1, 0, false);
			Assert.Equal(id, baseRoleType.AddRelationShipRole(DB, 11, 12, saved.Code, 1, 0, false));
			Assert.NotEqual(id, baseRoleType.AddRelationShipRole(DB, 11, 12, saved.Code, 1, 0, true));
			baseRelationship link = new baseRelationship(DB, "CZ", id);
			Assert.Equal(12, link.Id1);
			Assert.Equal(idRoleType, link.IdRoleType);

			baseRoleType sameCode = new baseRoleType(DB, "CZ");
			sameCode.Code = saved.Code;
			sameCode.IdRoleTypeGroup = 2;
			Assert.True(sameCode.Save() > 0);
			// A role type with the same code in group 2 does not change the group 1 lookup. An
			// unknown code throws baseException.
			Assert.Equal(id, baseRoleType.AddRelationShipRole(DB, 11, 12, saved.Code, 1, 0, false));
			Assert.Throws<baseException>(() => baseRoleType.AddRelationShipRole(DB, 11, 12, "??", 1, 0, false));
		}

		internal static baseRoleType RoleType()
		{
			// A role type with a new code in group 1, saved and checked for a positive ID.
			baseRoleType roleType = new baseRoleType(DB, "CZ");
			roleType.Code = NewCode("RT");
			roleType.Name = "Vztah " + roleType.Code;
			roleType.IdRoleTypeGroup = 1;
			Assert.True(roleType.Save() > 0);
			return roleType;
		}
	}
}
