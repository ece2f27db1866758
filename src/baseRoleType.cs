using System;
using System.Data;
using System.Data.Common;

using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Maps to ID_ROLETYPE with key IDROLETYPE. A role type is identified by its code together with
    /// its group.
    /// </summary>
    [Table("ID_ROLETYPE", "IDROLETYPE")]
    public class baseRoleType : baseObject
    {

        #region Constructors

        /// <summary>
        /// Konstruktor pro novou entitu.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public baseRoleType(DBLib DB, String codeLanguage) : base(DB, codeLanguage) { }

        /// <summary>
        /// Konstrukto načtení entity podle ID, ID0
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        /// <param name="iD0">ID0 objektu</param>
        public baseRoleType(DBLib DB, String codeLanguage, long iD0) : base(DB, codeLanguage, iD0) { }

        #endregion

        private string mCode;
        private String mName;
        private long mIdRoleTypeGroup;

        #region Public properties

        [ColumnAttribute()]
        public String Code { get { return mCode; } set { mIsChanged = mIsChanged || value != mCode; mCode = value; } }

        /// <summary>
        /// Name is not a column. It is loaded through GetObjectName and saved through SetName.
        /// </summary>
        public String Name { get { return mName; } set { mIsChanged = mIsChanged || value != mName; mName = value; } }


        [ColumnAttribute()]
        public long IdRoleTypeGroup { get { return mIdRoleTypeGroup; } set { mIsChanged = mIsChanged || value != mIdRoleTypeGroup; mIdRoleTypeGroup = value; } }


        #endregion

        #region Public methods

        protected override void setMyEntity()
        {
            mEntity = "ID_ROLETYPE";
        }

        /// <summary>
        /// Načtení záznamu podle ID.
        /// </summary>
        /// <param name="iD">ID záznamu</param>
        /// <returns>True/false</returns>
        public override bool Load(long iD)
        {
            bool flg = base.Load(iD);

            if (flg)
            {
                // The name is read only after a successful row load, because it needs the loaded
                // ID.
                mName = GetObjectName();
            }

            return flg;
        }

        /// <summary>
        /// Uloží data položky.
        /// </summary>
        /// <param name="saveAlways">bool - určuje zda uložit i tehdy pokud nedošlo ke změnám</param>
        /// <param name="iDUser">ID uživatele provádějícího změnu.</param>
        /// <returns></returns>
        public override long Save(bool saveAlways, long iDUser)
        {
            if (!mIsChanged && !saveAlways)
                return 0;

            bool flg = DB.BeginTransaction();

            try
            {
                mID = base.Save(saveAlways, iDUser);

                // SetName runs only for a positive ID and before the commit, inside the same
                // transaction.
                if (mID > 0)
                {
                    SetName(Name, iDUser);
                }

                if (flg)
                {
                    DB.CommitTransaction();
                }

                mIsChanged = false;

                SetLog("Uložení RoleType", iDUser, "", ID);

                return ID;
            }
            catch (Exception e)
            {
                try
                {
                    if (flg) DB.RollbackTransaction();
                }
                catch { }

                mLastError = e;

                // -1001 signals failure; the cause is in mLastError.
                return -1001;
            }
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Metoda vrací ID záznamu roletype s daným kodem a group.
        /// </summary>
        /// <param name="codeRoleType"></param>
        /// <param name="idRoleTypeGroup"></param>
        /// <returns>-1 pokud záznam nezíská</returns>
        public static long GetIdRoleTypeByCodeAndGroup(DBLib DB, String codeRoleType, long idRoleTypeGroup)
        {

            // The code alone is not unique; it must be paired with the group ID. Zero rows or
            // several rows give -1.
            string sSql = @"SELECT IDRoleType FROM ID_RoleType t
							WHERE t.CODE = @CODE AND t.IDROLETYPEGROUP = @IDGROUP";

            ParameterCollection pc = new ParameterCollection(DB);

            pc.AddString("CODE", codeRoleType);
            pc.AddLong("IDGROUP", idRoleTypeGroup);

            DataTable dt = DB.GetDataTable(sSql, pc);

            if (dt.Rows.Count == 1)
            {
                return Convert.ToInt64(dt.Rows[0]["IDRoleType"].ToString());
            }
            else return -1;
        }
        
        /// <summary>
        /// Metoda přidá záznam do IDRELATIONSHIPROLE na základě předaných parametrů. Pokud již záznam s danými parametry
        /// existuje, tak je vrácen jeho ID.
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="id0">ID objektu na pozici 0</param>
        /// <param name="id1">ID objektu na pozici 1</param>
        /// <param name="codeRoleType">Kód vztahu - typu role</param>
        /// <param name="idRoleTypeGroup">ID skupiny vztahů. Základní hodnota je 1 = ObjectRoleGroup</param>
        /// <param name="idUser">ID uživatele, který záznam provádí.</param>
        /// <param name="ignoreExistRelation">true/false - pokud bude true, nebude provedena kontrola zda vztah již existuje. Je-li false, kontorluje zda vztah existuje.</param>
        /// <returns>ID přidaného vztahu nebo ID existujícího vztahu.</returns>
        public static long AddRelationShipRole(DBLib DB, long id0, long id1, String codeRoleType, long idRoleTypeGroup, long idUser, bool ignoreExistRelation)
        {
            // An empty table stands for "no existing link", so skipping the check always leads to
            // an insert.
            DataTable dtCheck = new DataTable();

            if (!ignoreExistRelation)
            {
                // Kontrola krátká, pokud struktura záznamu je stejná
                string sSqlCheck = @"SELECT * FROM ID_RELATIONSHIPROLE WHERE  IDROLETYPE = (SELECT IDROLETYPE FROM ID_ROLETYPE WHERE CODE = @ROLETYPECODE AND IDROLETYPEGROUP = @IDROLETYPEGROUP) AND ID0 = @ID0 AND ID1 = @ID1";

                ParameterCollection pcCheck = new ParameterCollection(DB);
                pcCheck.AddString("ROLETYPECODE", codeRoleType);
                pcCheck.AddLong("IDROLETYPEGROUP", idRoleTypeGroup);
                pcCheck.AddLong("ID0", id0);
                pcCheck.AddLong("ID1", id1);

                dtCheck = DB.GetDataTable(sSqlCheck, pcCheck);
            }

            if (dtCheck.Rows.Count == 0)
            {
                // A new link is always created with language code "CZ".
                baseRelationship brsh = new baseRelationship(DB, "CZ");

                brsh.Id0 = id0;
                brsh.Id1 = id1;

                // The result is -1 if the code is not found in the given group; MinusCheck then throws.
                brsh.IdRoleType = brsh.MinusCheck(GetIdRoleTypeByCodeAndGroup(DB, codeRoleType, idRoleTypeGroup));
                brsh.ValidFrom = DateTime.Now;
                // 2999-01-01 is used as an open-ended validity end.
                brsh.ValidTo = new DateTime(2999, 1, 1);

                return brsh.MinusCheck(brsh.Save(idUser));

            }
            else
            {
                // When several links match, the ID of the first returned row is used.
                return Convert.ToInt64(dtCheck.Rows[0]["IDRELATIONSHIPROLE"]);
            }
        }
        #endregion

    }
}
