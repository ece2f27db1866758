using System;
using System.Data;
using System.Data.Common;

using cz.belletix.db;
using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
    /// <summary>
    /// Maps to PROPERTY with key IDPROPERTY. It defines a configurable property by code and data
    /// type.
    /// </summary>
    [Table("PROPERTY", "IDPROPERTY")]
    public class baseProperty : baseObject
    {
        #region Constants

        /// <summary>
        /// The leading space is needed because this text is appended straight after the WHERE
        /// clause or the table alias.
        /// </summary>
        private const string cSqlOrder = " ORDER BY CODE";

        #endregion

        #region Constructors

        /// <summary>
        /// Konstruktor pro novou entitu.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        public baseProperty(DBLib DB, string codeLanguage) : base(DB, codeLanguage) { }

        /// <summary>
        /// Konstruktor načtení entity podle ID, ID0.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">kód jazyka</param>
        /// <param name="iD0">ID0 objektu</param>
        public baseProperty(DBLib DB, string codeLanguage, long iD0) : base(DB, codeLanguage, iD0) { }

        #endregion

        #region Private pole
        private string mCode;
        private string mName;
        private string mDataType;
        private string mIsSystem;
        private DateTime mValidFrom;
        private DateTime mValidTo;
        #endregion

        #region Public properties

        [ColumnAttribute()]
        public string Code { get { return mCode; } set { mIsChanged = mIsChanged || value != mCode; mCode = value; } }

        /// <summary>
        /// Name has no Column attribute. It is read through GetObjectName and written through
        /// SetName, not stored in PROPERTY.
        /// </summary>
        public string Name { get { return mName; } set { mIsChanged = mIsChanged || value != mName; mName = value; } }

        [ColumnAttribute()]
        public string DataType { get { return mDataType; } set { mIsChanged = mIsChanged || value != mDataType; mDataType = value; } }

        [ColumnAttribute()]
        public string IsSystem { get { return mIsSystem; } set { mIsChanged = mIsChanged || value != mIsSystem; mIsSystem = value; } }

        /// <summary>
        /// Vrací true pokud se jedná o Property, které je definováno systémem. Jinak false.
        /// </summary>
        public bool IsSystemBool
        {
            // Only the exact string "Y" counts as true; "N", null or any other value reads as
            // false.
            get { return IsSystem == "Y"; }
            set { IsSystem = value ? "Y" : "N"; }
        }

        [ColumnAttribute()]
        public DateTime ValidFrom { get { return mValidFrom; } set { mIsChanged = mIsChanged || value != mValidFrom; mValidFrom = value; } }

        [ColumnAttribute()]
        public DateTime ValidTo { get { return mValidTo; } set { mIsChanged = mIsChanged || value != mValidTo; mValidTo = value; } }

        #endregion

        /// <summary>
        /// Metoda vrací DataTable všech platných parametru.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">String - kód jazyka pro vrácení názvu.</param>
        /// <returns>DataTable parametrů</returns>
        public static DataTable GetValidProperties(DBLib DB, string codeLanguage)
        {
            return GetValidProperties(DB, codeLanguage, DateTime.Now);
        }

        /// <summary>
        /// Metoda vrací DataTable platných parametrů k danému datu.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">String - kód jazyka pro vrácení názvu.</param>
        /// <param name="now">datum, ke kterému se má záznam vrátit.</param>
        /// <returns></returns>
        public static DataTable GetValidProperties(DBLib DB, string codeLanguage, DateTime now)
        {
            // NAME is computed per row by the database function GetObjectName in the requested
            // language.
            string sqlSelect = @"SELECT t.*, GetObjectName(t.IDPROPERTY, @LANGUAGE) AS NAME FROM PROPERTY t
							WHERE @NOW BETWEEN t.VALIDFROM AND t.VALIDTO " + cSqlOrder;

            ParameterCollection pc = new ParameterCollection(DB);
            pc.AddString("LANGUAGE", codeLanguage);
            pc.AddDateTime("NOW", now);

            DataTable dt = DB.GetDataTable(sqlSelect, pc);

            return dt;
        }

        /// <summary>
        /// Metoda vrací DataTable všech parametrů.
        /// </summary>
        /// <param name="DB">DBLib</param>
        /// <param name="codeLanguage">String - kód jazyka pro vrácení názvu.</param>
        /// <returns>DataTable parametrů</returns>
        public static DataTable GetAllProperties(DBLib DB, string codeLanguage)
        {
            // No date filter, so expired and future properties are included.
            string sqlSelect = @"SELECT t.*, GetObjectName(t.IDPROPERTY, @LANGUAGE) AS NAME FROM PROPERTY t " + cSqlOrder;

            ParameterCollection pc = new ParameterCollection(DB);
            pc.AddString("LANGUAGE", codeLanguage);

            DataTable dt = DB.GetDataTable(sqlSelect, pc);

            return dt;
        }

        /// <summary>
        /// Nastaví ValidTo na aktuální čas a záznam uloží.
        /// </summary>
        /// <param name="idUser">long</param>
        /// <returns>Ret - long - ID0 uloženého záznamu kladné číslo, nulové či záporné číslo determinuje chybu.</returns>
        public long EndProperty(long idUser)
        {
            // Subtracting one second makes the inclusive BETWEEN check already fail at the current
            // time. For example, a call at 10:00:00 sets ValidTo to 09:59:59.
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        /// <summary>
        /// Metoda vrací ID záznamu Property s daných kódem.
        /// </summary>
        /// <returns>ID záznamu s daným kódem.</returns>
        public static long GetIdPropertyByCode(DBLib DB, string codeProperty)
        {
            // No date filter, so every validity period of a code is matched.
            string sSQL = @"SELECT IDPROPERTY
                           FROM PROPERTY t WHERE t.CODE = @CODE";

            ParameterCollection pc = new ParameterCollection(DB);

            pc.AddString("CODE", codeProperty);

            DataTable dt = DB.GetDataTable(sSQL, pc);

            // If a code has several rows, for example several periods, the result is -1, the same
            // as not found.
            if (dt.Rows.Count == 1)
            {
                return Convert.ToInt64(dt.Rows[0]["IDPROPERTY"].ToString());
            }
            else
            {
                return -1;
            }
        }


        #region Protected methods
        protected override void setMyEntity()
        {
            mEntity = "PROPERTY";
        }

        /// <summary>
        /// Načtení záznamu podle ID.
        /// </summary>
        /// <param name="iD">ID záznamu</param>
        /// <returns>True/false</returns>
        public override bool Load(long iD)
        {
            // The name is fetched only after the row has loaded, because it needs the loaded ID.
            bool flg = base.Load(iD);

            if (flg)
            {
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

                // The name is written only for a positive ID and before the commit, so it shares
                // the save's transaction.
                if (mID > 0)
                {
                    SetName(Name, iDUser);
                }

                if (flg)
                {
                    DB.CommitTransaction();
                }

                mIsChanged = false;

                SetLog("Uložení Property", iDUser, "", ID);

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

                return -1001;
            }
        }

        #endregion
    }
}
