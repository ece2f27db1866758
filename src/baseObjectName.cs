using cz.belletix.db;
using cz.belletix.db.Mapping;
using System;
using System.Data;
using System.Data.Common;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Maps to OBJECT_NAME with key IDOBJECTNAME. One row holds the name of object ID0 in one
    /// language for one validity period.
    /// </summary>
    [Table("OBJECT_NAME", "IDOBJECTNAME")]
    public class baseObjectName : baseObject
    {
        #region Constructors

        /// <summary>
        /// Konstruktor pro novou entitu.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public baseObjectName(DBLib DB,string codeLanguage) : base(DB,codeLanguage)
        {}

        /// <summary>
        /// Konstruktor načtení entity podle ID, ID0.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        /// <param name="iD0">ID0 objektu</param>
        public baseObjectName(DBLib DB, string codeLanguage, long iD0) : base(DB, codeLanguage, iD0)
        { }

        #endregion

        #region Privátní pole

        long mId0;
        long mIdLanguage;
        long mIdName;
        DateTime mValidFrom;
        DateTime mValidTo;
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Setters only ever raise mIsChanged and never clear it. Assigning the current value
        /// leaves the flag as it was. Only a successful Save resets it.
        /// </summary>
        [ColumnAttribute()]
        public long Id0 { get { return mId0; } set { mIsChanged = mIsChanged || value != mId0; mId0 = value; } }

        [ColumnAttribute()]
        public long IdLanguage { get { return mIdLanguage; } set { mIsChanged = mIsChanged || value != mIdLanguage; mIdLanguage = value; } }

        [ColumnAttribute()]
        public long IdName { get { return mIdName; } set { mIsChanged = mIsChanged || value != mIdName; mIdName = value; } }

        [ColumnAttribute()]
        public DateTime ValidFrom { get { return mValidFrom; } set { mIsChanged = mIsChanged || value != mValidFrom; mValidFrom = value; } }

        [ColumnAttribute()]
        public DateTime ValidTo { get { return mValidTo; } set { mIsChanged = mIsChanged || value != mValidTo; mValidTo = value; } }
        
        #endregion

        #region Public methods
        protected override void setMyEntity()
        {
            mEntity = "OBJECT_NAME";
        }

        /// <summary>
        /// Načtení záznamu objektu podle ID.
        /// </summary>
        /// <param name="iD">ID záznamu objektu</param>
        /// <returns>true/false</returns>
        public override bool Load(long iD)
        {
            return base.Load(iD);
        }

        /// <summary>
        /// Uloží data položky.
        /// </summary>
        /// <param name="saveAlways">bool - určuje zda uložit i tehdy pokud nedošlo ke změnám</param>
        /// <param name="iDUser">ID uživatele provádějícího změnu.</param>
        /// <returns></returns>
        public override long Save(bool saveAlways, long iDUser)
        {
            // With no change and saveAlways false, nothing touches the database and 0 is returned.
            // Callers must tell 0 apart from a record ID and from -1001.
            if (!mIsChanged && !saveAlways)
                return 0;

            // flg is true only when this call opened the transaction. If a caller already holds
            // one, the commit is left to that caller, so nested saves form one unit.
            bool flg = DB.BeginTransaction();

            try
            {
                // mID is overwritten by the base result, so the ID held before the save is
                // replaced even when the base save reports a failure value.
                mID = base.Save(saveAlways, iDUser);

                if (flg)
                {
                    DB.CommitTransaction();
                }

                // The flag is cleared only after the commit, so a failed save leaves the entity
                // marked as changed and a retry will write again.
                mIsChanged = false;

                // The log entry is written after the commit and is not covered by this save's
                // transaction when flg is true.
                SetLog("Uložení ObjectName", iDUser, "", ID);

                return ID;
            }
            catch (Exception e)
            {
                // Rollback runs only when this call opened the transaction. Any error from
                // the rollback itself is swallowed so the original exception is kept.
                try
                {
                    if (flg) DB.RollbackTransaction();
                }
                catch { }

                mLastError = e;

                // -1001 marks a failed save; the cause is kept in mLastError.
                return -1001;
            }
        }

        /// <summary>
        /// Načtení záznamu podle ID0
        /// </summary>
        /// <param name="iD0">ID objektu ke kterému se hledá název.</param>
        /// <returns>true/false</returns>
        public bool LoadByIdObject(long iD0)
        {
            // The reference date is local time from DateTime.Now.
            return LoadByIdObject(iD0, DateTime.Now);
        }

        /// <summary>
        /// Načtení záznamu podle ID0 k datu now.
        /// </summary>
        /// <param name="iD0">ID objektu ke kterému se hledá název.</param>
        /// <param name="now">Datum k jakému se má záznam zjišovat</param>
        /// <returns>true/false</returns>
        public bool LoadByIdObject(long iD0, DateTime now)
        {
            // BETWEEN includes both bounds, so a record counts as valid exactly at its ValidFrom
            // and its ValidTo.
            String sql = @"SELECT t.* FROM OBJECT_NAME t WHERE t.ID0 = @ID0 
                            AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO
                            AND IDLANGUAGE = @IDLANGUAGE";

            ParameterCollection pc = new ParameterCollection(DB);
            pc.AddLong("ID0", iD0);
            pc.AddDateTime("NOW", now);
            // SetIdLanguage also assigns IdLanguage on this instance, so the lookup can set
            // mIsChanged as a side effect.
            pc.AddLong("IDLANGUAGE", SetIdLanguage(CodeLanguage));

            DataTable dt = DB.GetDataTable(mEntity, sql, pc);

            // Both zero rows and more than one row (overlapping periods) are treated as not found.
            if (dt.Rows.Count == 1)
            {
                return base.Load(Convert.ToInt64(dt.Rows[0]["IDOBJECTNAME"]));
            }
            else
            {
                // Resetting the state keeps a previously loaded record from looking loaded after a
                // failed lookup.
                mIsLoaded = false;
                mID = 0;
                return false;
            }
        }
        #endregion

        #region Private section

        #region Set methods

        /// <summary>
        /// Resolves the language code through baseLanguage and stores the resulting ID in
        /// IdLanguage, which marks the entity changed if the ID differs.
        /// </summary>
        public long SetIdLanguage(string codeLanguage)
        {
            baseLanguage bl = new baseLanguage(DB, codeLanguage);
            bl.Load(codeLanguage);
            IdLanguage = bl.ID;
            return IdLanguage;
        }
        #endregion
        #endregion
    }
}
