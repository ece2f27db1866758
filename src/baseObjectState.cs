using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Maps to OBJECT_STATE with key IDOBJECTSTATE. One row gives the state type of object ID0 for
    /// one validity period.
    /// </summary>
    [Table("OBJECT_STATE", "IDOBJECTSTATE")]
    public class baseObjectState : baseObject
    {
        #region Private variables

        private long mId0;

        private long mIdStateType;

        private DateTime mValidFrom;

        private DateTime mValidTo;
        #endregion

        #region Constructors
        /// <summary>
        /// Konstruktor pro novou entitu.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public baseObjectState(DBLib DB,string codeLanguage) : base(DB,codeLanguage)
        {}

        /// <summary>
        /// Konstruktor načtení entity podle ID, ID0.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        /// <param name="iD0">ID0 objektu</param>
        public baseObjectState(DBLib DB, string codeLanguage, long iD0) : base(DB, codeLanguage, iD0)
        { }

        #endregion

        #region Public properties

        /// <summary>
        /// ID objektu
        /// </summary>
        [ColumnAttribute()]
        public long Id0
        {
            get { return mId0; }
            // Setters only raise mIsChanged; Save is the only place that clears it.
            set { mIsChanged = mIsChanged || value != mId0; mId0 = value; }
        }

        /// <summary>
        /// ID stavu objektu
        /// </summary>
        [ColumnAttribute()]
        public long IdStateType
        {
            get { return mIdStateType; }
            set { mIsChanged = mIsChanged || value != mIdStateType; mIdStateType = value; }
        }

        /// <summary>
        /// Datum od
        /// </summary>
        [ColumnAttribute()]
        public DateTime ValidFrom
        {
            get { return mValidFrom; }
            set { mIsChanged = mIsChanged || value != mValidFrom; mValidFrom = value; }
        }

        /// <summary>
        /// Datum do
        /// </summary>
        [ColumnAttribute()]
        public DateTime ValidTo
        {
            get { return mValidTo; }
            set { mIsChanged = mIsChanged || value != mValidTo; mValidTo = value; }
        }

        #endregion

        protected override void setMyEntity()
        {
            mEntity = "OBJECT_STATE";
        }

        public override bool Load(long iD)
        {
            return base.Load(iD);
        }

        public override long Save(bool saveAlways, long iDUser)
        {
            // Returns 0 without writing when nothing changed and saveAlways is false.
            if (!mIsChanged && !saveAlways)
                return 0;

            // The commit happens here only if this call started the transaction; an outer
            // transaction stays open for its owner.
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

                SetLog("Uložení ObjectState", iDUser, "", ID);

                return ID;
            }
            catch (Exception e)
            {
                try
                {
                    // Rollback errors are ignored so that mLastError holds the original exception.
                    if (flg) DB.RollbackTransaction();
                }
                catch { }

                mLastError = e;

                // -1001 signals failure; see mLastError.
                return -1001;
            }
        }

        /// <summary>
        /// Načtení záznamu objektu podle ID0
        /// </summary>
        /// <param name="iD0">ID0 objektu ke kterému se hledá stav.</param>
        /// <returns>true/false</returns>
        public bool LoadByIdObject(long iD0)
        {
            // Uses local DateTime.Now as the reference date.
            return LoadByIdObject(iD0,DateTime.Now);
        }

        /// <summary>
        /// Načtení záznamu objektu ke konkrétnímu datu podle ID0
        /// </summary>
        /// <param name="iD0">ID objektu ke kterému se hledá stav.</param>
        /// <param name="now">datum ke kterému se má stav hledat</param>
        /// <returns>true/false</returns>
        public bool LoadByIdObject(long iD0,DateTime now)
        {
            // No language filter here, because states are per object only. Both ends of the period
            // are inclusive.
            String sql = @"SELECT t.* FROM OBJECT_STATE t WHERE t.ID0 = @ID0 
                            AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";

            ParameterCollection pc = new ParameterCollection(DB);
            pc.AddLong("ID0", iD0);
            pc.AddDateTime("NOW",now);

            DataTable dt = DB.GetDataTable(mEntity, sql, pc);

            // Overlapping validity periods give several rows and are treated as not found, just
            // like zero rows.
            if (dt.Rows.Count == 1)
            {
                return base.Load(Convert.ToInt64(dt.Rows[0]["IDOBJECTSTATE"]));
            }
            else
            {
                // Resetting the state keeps an earlier load from looking current after a miss.
                mIsLoaded = false;
                mID = 0;
                return false;
            }
        }

        #region Set methods

        public long SetIdStateType(string codeStateType)
        {
            // State types are list items in the group with code "STATES". A group ID of 0 or less
            // means the group was not found.
            long idGroupState = baseListGroup.GetListGroupByCode(DB, "STATES");

            if (idGroupState > 0)
                IdStateType = baseList.GetIdByCode(DB, codeStateType, idGroupState);
            else
            {
                // -1 marks that the state group was not found; it is also stored into IdStateType.
                IdStateType = -1;
            }

            return IdStateType;
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Metoda vrací ID selist pro daný kód stavu. Nehledě na datum.
        /// Pokud nenajde, vrací -1
        /// </summary>
        /// <param name="codeStateType"></param>
        /// <returns></returns>
        public static long GetIdStateByCode(DBLib DB, string codeStateType)
        {
            // Unlike SetIdStateType, the group ID is passed on without checking, and the validity
            // date is ignored.
            long idGroupState = baseListGroup.GetListGroupByCode(DB, "STATES");

            return baseList.GetIdByCode(DB, codeStateType, idGroupState);
        }
        #endregion
    }
}
