using System;
using cz.belletix.db;
using cz.belletix.db.Mapping;
using System.Data;
using System.Data.Common;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Maps to ID_RELATIONSHIPROLE with key IDRELATIONSHIPROLE. A row links object Id0 (position 0)
    /// to Id1 (position 1) under role type IdRoleType.
    /// </summary>
    [Table("ID_RELATIONSHIPROLE", "IDRELATIONSHIPROLE")]
    public class baseRelationship : baseObject
    {
        #region Constructors
        /// <summary>
        /// Konstruktor pro novou entitu.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public baseRelationship(DBLib DB, string codeLanguage) : base(DB, codeLanguage) { }

        /// <summary>
        /// Konstruktor načtení entity podle ID.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public baseRelationship(DBLib DB, string codeLanguage, long id) : base(DB, codeLanguage, id) { }


        #endregion
        #region

        private long mId0;
        private long mId1;
        private long mIdRoleType;
        private DateTime mValidFrom;
        private DateTime mValidTo;
        private Nullable<Decimal> mNumberValue1;

        #endregion

        #region Public properties
        [ColumnAttribute()]
        public long Id0 { get { return mId0; } set { mIsChanged = mIsChanged || value != mId0; mId0 = value; } }

        [ColumnAttribute()]
        public long Id1 { get { return mId1; } set { mIsChanged = mIsChanged || value != mId1; mId1 = value; } }

        [ColumnAttribute()]
        public long IdRoleType { get { return mIdRoleType; } set { mIsChanged = mIsChanged || value != mIdRoleType; mIdRoleType = value; } }

        [ColumnAttribute()]
        public DateTime ValidFrom { get { return mValidFrom; } set { mIsChanged = mIsChanged || value != mValidFrom; mValidFrom = value; } }

        [ColumnAttribute()]
        public DateTime ValidTo { get { return mValidTo; } set { mIsChanged = mIsChanged || value != mValidTo; mValidTo = value; } }

        [ColumnAttribute()]
        public Nullable<Decimal> NumberValue1 { get { return mNumberValue1; } set { mIsChanged = mIsChanged || value != mNumberValue1; mNumberValue1 = value; } }

        #endregion

        /// <summary>
        /// Metoda pro vrácení ID role Type na základě kódu a kódu skupiny předaných jako parametr.
        /// </summary>
        /// <param name="codeRoleType">Kód typu rolí, podle kterého se má ID hledat.</param>
        /// <param name="codeRoleTypeGroup">Kód skupiny do které je role zařazena</param>
        /// <returns>ID Role, pokud nenalezne záznam, tak vrací -1</returns>
        public long SetRoleType(String codeRoleType, string codeRoleTypeGroup)
        {
            // The role code is resolved within the named group, because the same code may exist in
            // several groups.
            string sSqlCheck = @"SELECT t.IDROLETYPE 
                         FROM ID_ROLETYPE t
                         WHERE t.CODE = @CODEROLETYPE
                                AND t.IDROLETYPEGROUP = (SELECT r.IDROLETYPEGROUP FROM ID_ROLETYPEGROUP r WHERE r.CODE = @CODEROLETYPEGROUP)";

            ParameterCollection pcCheck = new ParameterCollection(DB);
            pcCheck.AddString("CODEROLETYPE", codeRoleType);
            pcCheck.AddString("CODEROLETYPEGROUP", codeRoleTypeGroup);

            DataTable dt = DB.GetDataTable(sSqlCheck, pcCheck);
            // Zero rows or several rows both end in -1.
            if (dt.Rows.Count == 1)
            {
                IdRoleType = Convert.ToInt64(dt.Rows[0]["IDROLETYPE"].ToString());
            }
            else
            {
                IdRoleType = -1;  // Pokud nenalezne ID, nastaví -1
            }


            return IdRoleType;
        }

        #region Public methods

        protected override void setMyEntity()
        {
            mEntity = "ID_RELATIONSHIPROLE";
        }

        /// <summary>
        /// Převzato z ENTITY - pokud IdObject>0 je načten záznam, jinak jen inicializována proměnná mID.
        /// </summary>
        /// <param name="iD"></param>
        /// <returns></returns>
        public override bool Load(long iD)
        {
            return base.Load(iD);
        }

        /// <summary>
        /// Načte záznam v objektu ID_RELATIONSHIPROLE na základě idObjektu, kódu typu a skupiny typu.
        /// </summary>
        /// <param name="myPosition">Pozice v role (0 nebo 1)</param>
        /// <param name="idObject">ID objektu podle kterého se budou relationship roles hledat</param>
        /// <param name="roleTypeCode">Kód typu role (idObject je v daného typu v relaci</param>
        /// <param name="roleTypeGroup">Kód skupiny vztahu</param>
        /// <returns>true/false</returns>
        public bool Load(byte myPosition, long idObject, String roleTypeCode, String roleTypeGroup)
        {
            string sql = "SELECT * FROM ID_RELATIONSHIPROLE t WHERE ";

            // myPosition selects which side of the link idObject must be on.
            if (myPosition == 0)
            {
                sql += "t.ID0 = ";
            }
            else if (myPosition == 1)
            {
                sql += "t.ID1 = ";
            }
            else
                throw new OverflowException("myPosition může nabývat pouze hodnot 0 či 1.");

            // Only the column name is concatenated into the SQL; all values go through parameters.
            sql += "@IDOBJECT AND t.IDROLETYPE = ";

            sql += "(SELECT IDROLETYPE FROM ID_ROLETYPE WHERE CODE = @ROLETYPECODE ";
            sql += "AND IDROLETYPEGROUP = (SELECT IDROLETYPEGROUP FROM ID_ROLETYPEGROUP WHERE CODE = @ROLETYPEGROUPCODE))";
            sql += "AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";

            ParameterCollection pc = new ParameterCollection(DB);
            pc.AddLong("IDOBJECT", idObject);
            pc.AddString("ROLETYPECODE", roleTypeCode);
            pc.AddString("ROLETYPEGROUPCODE", roleTypeGroup);
            // Only links valid at the current local time are matched.
            pc.AddDateTime("NOW", DateTime.Now);

            DataTable dt = DB.GetDataTable(mEntity, sql, pc);

            // Several matching links are treated as not found.
            if (dt.Rows.Count == 1)
            {
                return base.Load(Convert.ToInt64(dt.Rows[0]["IDRELATIONSHIPROLE"]));
            }
            else
            {
                mIsLoaded = false;
                mID = 0;
                return false;
            }
        }

        /// <summary>
        /// Načtení přímé vazby na základě parametrů. Pokud záznam nenajde, vráí false
        /// </summary>
        /// <param name="id0"></param>
        /// <param name="id1"></param>
        /// <param name="idRoleType"></param>
        /// <returns></returns>
        public Boolean Load(long id0, long id1, long idRoleType, bool includeInvalid)
        {
            string sql = @"SELECT T.IDRELATIONSHIPROLE 
                           FROM ID_RELATIONSHIPROLE T
                           WHERE T.ID0 = @ID0
                                 AND T.ID1 = @ID1
                                 AND T.IDROLETYPE = @IDROLETYPE";

            ParameterCollection pc = new ParameterCollection(DB);

            pc.AddLong("ID0", id0);
            pc.AddLong("ID1", id1);
            pc.AddLong("IDROLETYPE", idRoleType);

            // With includeInvalid true there is no date filter, so expired links match too.
            // Several matching links then give false.
            if (!includeInvalid) {
                sql += " AND @NOW BETWEEN T.VALIDFROM AND T.VALIDTO";
                pc.AddDateTime("NOW", DateTime.Now);
            }

            DataTable dt = DB.GetDataTable(sql, pc);

            if (dt.Rows.Count == 1)
            {
                // Goes through this class's Load, which loads the row by ID.
                return Load(Convert.ToInt64(dt.Rows[0]["IDRELATIONSHIPROLE"]));
            }
            else
            {
                mIsLoaded = false;
                mID = 0;
                return false;
            }

        }
        #endregion
        public override long Save(bool saveAlways, long iDUser)
        {
            if (!mIsChanged && !saveAlways)
                return 0;

            // The commit is done here only when this call opened the transaction.
            bool flg = DB.BeginTransaction();

            try
            {
                mID = base.Save(saveAlways, iDUser);

                if (flg)
                {
                    DB.CommitTransaction();
                }

                // Cleared only after the commit, so a failed save stays marked as changed.
                mIsChanged = false;

                SetLog("Uložení RelationShip", iDUser, "", ID);

                return ID;
            }
            catch (Exception e)
            {
                try
                {
                    // Rollback failures are swallowed so the original exception is kept.
                    if (flg) DB.RollbackTransaction();
                }
                catch { }

                mLastError = e;

                // -1001 signals failure; see mLastError.
                return -1001;
            }
        }

    }
}
