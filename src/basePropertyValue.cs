/*
 * Maps one PROPERTYVALUE row, a value that ties object ID0 to a property definition through
 * IdProperty, with typed value slots and a validity window. Every column setter raises mIsChanged
 * when the new value differs, and Save uses that flag to decide whether to write. The code-based
 * Load finds the row by joining PROPERTY, then reloads it through base.Load by primary key.
 * SetIdProperty and ExistPropertyValueForObject resolve property codes against PROPERTY through
 * SQL.
 */
using System;
using System.Linq;

using System.Data;
using System.Data.Common;

using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    [Table("PROPERTYVALUE", "IDPROPERTYVALUE")]
    public class basePropertyValue : baseObject
    {
        #region Private variables

        private long mId0;

        private long mIdProperty; 

        /// <summary>
        /// Nullable, so an unused typed slot can stay null instead of holding 0 or a default date.
        /// </summary>
        private Nullable<Decimal> mNumberValue;

        private Nullable<DateTime> mDateValue;

        private String mStringValue;

        private String mTextValue;

        private byte[] mBlobValue;

        private Nullable<long> mIdList;

        private DateTime mValidFrom;

        private DateTime mValidTo;
        #endregion
        
        #region Constructors

        /// <summary>
        /// Konstruktor pro novou entitu.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public basePropertyValue(DBLib DB,string codeLanguage) : base(DB,codeLanguage)
        {}

        /// <summary>
        /// Konstruktor načtení entity podle ID.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public basePropertyValue(DBLib DB, string codeLanguage,long ID) : base(DB, codeLanguage, ID)
        { }

        #endregion
        #region Public Properties
        [ColumnAttribute()]
        public long Id0 { get { return mId0; } set { mIsChanged = mIsChanged || value != mId0; mId0 = value; } }

        [ColumnAttribute()]
        public long IdProperty { get { return mIdProperty; } set { mIsChanged = mIsChanged || value != mIdProperty; mIdProperty = value; } }

        [ColumnAttribute()]
        public Nullable<Decimal> NumberValue { get { return mNumberValue; } set { mIsChanged = mIsChanged || value != mNumberValue; mNumberValue = value; } }

        [ColumnAttribute()]
        public Nullable<DateTime> DateValue { get { return mDateValue; } set { mIsChanged = mIsChanged || value != mDateValue; mDateValue = value; } }

        [ColumnAttribute()]
        public String StringValue { get { return mStringValue; } set { mIsChanged = mIsChanged || value != mStringValue; mStringValue = value; } }

        [ColumnAttribute()]
        public string TextValue { get { return mTextValue; } set { mIsChanged = mIsChanged || value != mTextValue; mTextValue = value; } }

        /// <summary>
        /// The != here compares array references, so editing bytes inside the same array does not
        /// mark the record changed; assign a new array to have it saved.
        /// </summary>
        [ColumnAttribute()]
        public byte[] BlobValue { get { return mBlobValue; } set { mIsChanged = mIsChanged || value != mBlobValue; mBlobValue = value; } }

        [ColumnAttribute()]
        public Nullable<long> IdList { get { return mIdList; } set { mIsChanged = mIsChanged || value != mIdList; mIdList = value; } }

        [ColumnAttribute()]
        public DateTime ValidFrom { get { return mValidFrom; } set { mIsChanged = mIsChanged || value != mValidFrom; mValidFrom = value; } }

        [ColumnAttribute()]
        public DateTime ValidTo { get { return mValidTo; } set { mIsChanged = mIsChanged || value != mValidTo; mValidTo = value; } }
        #endregion

        #region Protected methods
        protected override void setMyEntity()
        {
            mEntity = "PROPERTYVALUE";
        }

        /// <summary>
        /// Načtení záznamu podle ID.
        /// </summary>
        /// <param name="iD">ID záznamu</param>
        /// <returns>True/false</returns>
        public override bool Load(long iD)
        {
            return base.Load(iD);
        }

        #endregion

        /// <summary>
        /// Načtení záznamu property podle ID0 objektu a kódu.
        /// </summary>
        /// <param name="iD0">ID0 objektu, ke kterému se property váže.</param>
        /// <param name="propertyCode">Kod property</param>
        /// <returns></returns>
        public bool Load(long iD0, string propertyCode)
        {
            // The date check applies to the PROPERTY definition's VALIDFROM/VALIDTO, not to the
            // value row's own ValidFrom/ValidTo.
            string sqlSelect = @"select v.*
                           from property p
                           join propertyvalue v on (p.idproperty = v.idproperty)
                           where p.code = @CODE
                                 and v.id0 = @ID0
                                 and @NOW between p.validfrom and p.validto";
            ParameterCollection pc = new ParameterCollection(DB);

            pc.AddLong("ID0", iD0);
            pc.AddString("CODE", propertyCode);
            pc.AddDateTime("NOW", DateTime.Now);

            DataTable dt = DB.GetDataTable(mEntity, sqlSelect, pc);

            // Only exactly one match loads; zero rows or several rows, for example two values for
            // the same object and code, clear mIsLoaded and mID and return false.
            if (dt.Rows.Count == 1)
            {
                // The query row is used only for its key; base.Load fetches the record again by
                // IDPROPERTYVALUE.
                return base.Load(Convert.ToInt64(dt.Rows[0]["IDPROPERTYVALUE"]));
            }
            else
            {
                mIsLoaded = false;
                mID = 0;
                return false;
            }

        }

        /// <summary>
        /// Uloží data položky.
        /// </summary>
        /// <param name="saveAlways">bool - určuje zda uložit i tehdy pokud nedošlo ke změnám</param>
        /// <param name="iDUser">ID uživatele provádějícího změnu.</param>
        /// <returns></returns>
        public override long Save(bool saveAlways, long iDUser)
        {
            // A return of 0 means nothing was written, which callers can tell apart from a
            // positive ID or the -1001 error code.
            if (!mIsChanged && !saveAlways)
                return 0;

            // flg is true only when this call opened the transaction, so a save nested in a
            // caller's transaction leaves commit and rollback to that caller.
            bool flg = DB.BeginTransaction();

            try
            {
                mID = base.Save(saveAlways, iDUser);

                if (flg)
                {
                    DB.CommitTransaction();
                }

                // The flag is cleared only after a successful save; on failure the catch leaves it
                // set, so a later Save still writes.
                mIsChanged = false;

                // The log entry is written after the commit.
                SetLog("Uložení PropertyValue", iDUser, "", ID);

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

                // Any exception ends as -1001, with the exception kept in mLastError for the
                // caller to inspect.
                return -1001;
            }
        }

        #region Set methods

        public long SetIdProperty(string propertyCode)
        {
            // GetIdPropertyByCode returns -1 when the code matches zero rows or more than one row,
            // so IdProperty becomes -1 in that case.
            IdProperty = baseProperty.GetIdPropertyByCode(DB, propertyCode);
            return IdProperty;
        }

        #endregion

        #region Static methods
        /// <summary>
        /// Returns true when at least one value row exists for the object and property code;
        /// neither table's validity dates are checked, so expired values also count.
        /// </summary>
        public static bool ExistPropertyValueForObject(DBLib DB, long idObject, string propertyCode)
        {
            String sql = @"SELECT 1
                           FROM PROPERTYVALUE T 
                           WHERE T.ID0 = @ID0
                             AND T.IDPROPERTY = (SELECT IDPROPERTY FROM PROPERTY T WHERE T.CODE = @CODE)";

            ParameterCollection pc = new ParameterCollection(DB);
            pc.AddLong("ID0", idObject);
            pc.AddString("CODE", propertyCode);

            DataTable dt = DB.GetDataTable(sql, pc);

            if (dt.Rows.Count == 0)
                return false;
            else
                return true;
        }

        #endregion
    }
}
