/*
 * Maps one LAN_LANGUAGE row to an object with change tracking, and queries the language table as
 * DataTables. Load reads the mapped columns through the base class, then fills Name from
 * GetObjectName() and SelfName from GetObjectName(Code). Save writes the columns and then stores
 * Name through SetName inside one transaction. Static GetIdLanguageByCode resolves a code to an
 * ID, and Load(string) relies on it.
 */
using System;
using System.Data;
using cz.belletix.db.Mapping;


namespace cz.belletix.isor.BaseObjects
{
	[TableAttribute("LAN_LANGUAGE", "IDLANGUAGE")]
	public class baseLanguage : baseObject
	{
		/// <summary>
		/// Appended to the list queries so rows come back sorted by language code.
		/// </summary>
		private const string cSqlOrder = " ORDER BY Code";
		private string mCode;
		private string mName;
		private string mSelfName;
		private string mIsSystem;
		private DateTime mValidFrom;
		private DateTime mValidTo;
		
		
		public baseLanguage(db.DBLib DB, string codeLanguage) : base(DB, codeLanguage)
		{
		}
		public baseLanguage(db.DBLib DB, string codeLanguage, long iD0) : base(DB, codeLanguage, iD0)
		{
		}

		protected override void setMyEntity()
		{
			mEntity = "LAN_LANGUAGE";
		}


		public override bool Load(long iD)
		{
			bool ret = base.Load (iD);
			if (ret)
			{
			    mName = GetObjectName();
			    // Passing the language's own Code reads the name stored under that same language;
			    // for code X, this is the name recorded for language X.
			    mSelfName = GetObjectName(Code);
			}
			
			return ret;
		}
		
		public bool Load(string codeLanguage)
		{
		    long id = GetIdLanguageByCode(DB, codeLanguage);
		    // When the code matches no row, or more than one, the ID is -1, and that value is
		    // passed to Load as is.
		    return Load(id);
		}
		
		
		public override long Save(bool saveAlways, long iDUser)
		{
			// Returns 0 without touching the database when nothing changed and saving is not
			// forced.
			if (!mIsChanged && !saveAlways)
				return 0;
				
			// This flag guards the commit and the rollback below, so they run only when this call
			// reports having started the transaction.
			bool transactionStarted = DB.BeginTransaction();
			
			try
			{
				mID = base.Save(saveAlways, iDUser);
				
				if (mID > 0)
				{
				    // Name is not a mapped column. It is written through SetName only after
				    // base.Save returned a positive ID, inside the same transaction.
				    SetName(Name, iDUser);
				}
				
				if (transactionStarted) {DB.CommitTransaction();}
				mIsChanged = false;
				// mIsChanged is cleared and the log entry written only after the commit succeeded.
				SetLog("Uložení Language", iDUser, "", ID);
				return ID;
			}
			catch (Exception e)
			{
				// Any failure rolls back, keeps the exception in mLastError and returns -1001
				// instead of throwing.
				try {if (transactionStarted) DB.RollbackTransaction();} catch{}
				mLastError = e;
				return -1001;
			}
		}
		
        #region vlastnosti
        [ColumnAttribute()]
        public string Code
        {
            get { return mCode;}
            set 
            {
                // Once set, mIsChanged stays true until a successful Save clears it; assigning the
                // current value leaves it unchanged.
                mIsChanged = mIsChanged || (value!=mCode);
                mCode = value; 
            }
        }
        public string Name
        {
            get { return mName;}
            set 
            {
                mIsChanged = mIsChanged || (value!=mName);
                mName = value; 
            }
        }
        public string SelfName
        {
            get { return mSelfName;}
        }
        [ColumnAttribute()]
        public string IsSystem
        {
            get { return mIsSystem;}
            set 
            {
                mIsChanged = mIsChanged || (value!=mIsSystem);
                mIsSystem = value; 
            }
        }
        public bool IsSystemBool
        {
            // Only the exact string "Y" counts as true; null or any other value reads as false.
            get { return IsSystem == "Y";}
            set { IsSystem = value ? "Y" : "N";}
        }
        [ColumnAttribute()]
        public DateTime ValidFrom
        {
            get { return mValidFrom;}
            set 
            {
                mIsChanged = mIsChanged || (value!=mValidFrom);
                mValidFrom = value; 
            }
        }
        [ColumnAttribute()]
        public DateTime ValidTo
        {
            get { return mValidTo;}
            set 
            {
                mIsChanged = mIsChanged || (value!=mValidTo);
                mValidTo = value; 
            }
        }        
        #endregion

       /// <summary>
        /// Vraci vsechny validni jazyky - naplneny jmeny, vsemi vlastnostmi, seradene podle code 
        /// </summary>
        /// <param name="nameInLanguageCode">kod jazyka</param>
        /// <returns></returns>
	    public DataTable GetValidLanguages(string nameInLanguageCode)
        {
            return GetValidLanguages( nameInLanguageCode, DateTime.Now);
        }
        public DataTable GetValidLanguages(string nameInLanguageCode, DateTime now)
        {
            // The @NOW BETWEEN test includes both ends, so a language whose ValidTo equals now is
            // still returned.
            string sql = @"SELECT t.*, GetObjectName(t.IDLANGUAGE, @LANGUAGE) as NAME,
						GetObjectName(t.IDLANGUAGE, t.CODE) as SELFNAME
                        FROM LAN_LANGUAGE t WHERE @NOW BETWEEN t.VALIDFROM AND t.VALIDTO " +
						cSqlOrder;
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("LANGUAGE", nameInLanguageCode);
            pars.AddDateTime("NOW", now);
            DataTable dt = DB.GetDataTable(sql, pars);
            
            return dt;
        }
        
        /// <summary>
        /// Vraci vsechny jazyky - naplneny jmeny, vsemi vlastnostmi, seradene podle code 
        /// </summary>
        /// <param name="nameInLanguageCode">kod jazyka</param>
        /// <returns></returns>
	    public DataTable GetAllLanguages(string nameInLanguageCode)
        {
            string sql = @"SELECT t.*, GetObjectName(t.IDLANGUAGE, @LANGUAGE) as NAME,
						GetObjectName(t.IDLANGUAGE, t.CODE) as SELFNAME
                        FROM LAN_LANGUAGE t " +
						cSqlOrder;
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("LANGUAGE", nameInLanguageCode);
            DataTable dt = DB.GetDataTable(sql, pars);
            
            return dt;
        }
        
        /// <summary>
        /// Vraci jazyky pro objekt a jmena pro vsechny jazyky - naplneny jmeny objektu a hlavnimi vlastnostmi, seradene podle code 
        /// </summary>
        /// <param name="idObject">objekt, pro ktery se maji vratit nazvy</param>
        /// <param name="excludeLang">pole ciselniku jazyku, ktere neni treba vracet</param>
        /// <returns></returns>
	    public DataTable GetObjectNamesInLanguages(long idObject, string[] excludeLang)
        {
            string sql = @"SELECT t.*, GetObjectName(t.IDLANGUAGE, t.CODE) as SELFNAME,
						GetObjectName(@IDOBJECT, t.CODE) as OBJECTNAME
                        FROM LAN_LANGUAGE t WHERE @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            // Builds one parameter per excluded code. For example, {"cs","en"} gives " AND t.CODE
            // NOT IN(@EXCL0, @EXCL1)"; a null or empty array adds no filter.
            if (excludeLang != null && excludeLang.Length > 0)
            {
                string nots = " AND t.CODE NOT IN(";
                int index = 0;
                foreach (string to in excludeLang)
                {
                    nots += (index == 0 ? "" : ", ") + "@EXCL" + index;
                    pars.AddString("EXCL" + index, to);
                    index++;
                }
                nots += ")";
                sql += nots;
            }
            // System languages (IsSystem 'Y') sort first, then the rest, each group ordered by
            // code.
            sql += " ORDER BY DECODE(t.IsSystem, 'Y', 1, 2), t.Code";
            pars.AddLong("IDOBJECT", idObject);
            // Validity is always checked against the current time here, unlike GetValidLanguages,
            // which accepts a date.
            pars.AddDateTime("NOW", DateTime.Now);
            DataTable dt = DB.GetDataTable(sql, pars);
            
            return dt;
        }

        
        /// <summary>
        /// Ukonci platnost language - timto a zapise do DB
        /// </summary>
        /// <param name="idUser">ID uzivatele</param>
        /// <returns>ID Language</returns>
        public long EndLanguage(long idUser)
        {
            // Set to one second before now, so the inclusive BETWEEN checks above stop returning
            // this language from that moment.
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }
 
        public static long GetIdLanguageByCode(db.DBLib DB, string codeLanguage)
        {
            string sql = @"SELECT IDLANGUAGE
                           FROM LAN_LANGUAGE t WHERE t.CODE = @CODE";
            // pripravime parametry
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("CODE", codeLanguage);
            // provedeme
            DataTable dtRet = DB.GetDataTable(sql, pars);
            // Exactly one match is required; zero or several rows give -1.
            if (dtRet.Rows.Count == 1)
                return Convert.ToInt64(dtRet.Rows[0]["IDLANGUAGE"].ToString());
            else
                return -1;
        }
	}
	
}
