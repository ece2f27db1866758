/*
 * Maps one LIST row, an entry inside a list group, to an object with change tracking. Load fills
 * the mapped columns through the base class and then Name through GetObjectName(). Save writes the
 * columns and, inside the same transaction, stores Name through SetName. Static lookups resolve an
 * entry ID from its code together with either the group's ID or the group's code.
 */
using System;
using System.Data;

using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
	[TableAttribute("LIST", "IDLIST")]
	public class baseList : baseObject
	{
		// private properties
		private long mIdListGroup;
		private string mCode;
		private string mName;
		private long mOrderNum;
		private string mIsSystem; // Ano/Ne?
		private DateTime mValidFrom;
		private DateTime mValidTo;
		
		/// <summary>
		/// Konstruktor baseList.
		/// </summary>
		/// <param name="codeLanguage">jazyk, ktery se bude pouzivat pro vypis z objektu</param>
		public baseList(db.DBLib DB, string codeLanguage) : base(DB, codeLanguage)
		{
		}
		public baseList(db.DBLib DB, string codeLanguage, long iD0) : base(DB, codeLanguage, iD0)
		{
		}

		protected override void setMyEntity()
		{
			mEntity = "LIST";
		}


		public override bool Load(long iD)
		{
			bool ret = base.Load (iD);
			if (ret)
			{
				// Name is not a mapped column, so it is read separately after the columns load,
				// and only when Load succeeded.
				mName = GetObjectName();
			}
			
			return ret;
		}

		public override long Save(bool saveAlways, long iDUser)
		{
			// Unchanged objects return 0 unless saveAlways is set.
			if (!mIsChanged && !saveAlways)
				return 0;
				
			// The commit and rollback below run only when this call reports having started the
			// transaction.
			bool transactionStarted = DB.BeginTransaction();
			
			try
			{
				mID = base.Save(saveAlways, iDUser); 
				
				if (mID > 0)
				{
				    // Name is stored only after base.Save returns a positive ID. The name write
				    // shares the transaction, so if it fails the row is rolled back too.
				    SetName(Name, iDUser);
				}
				
				if (transactionStarted) {DB.CommitTransaction();}
				mIsChanged = false;
				SetLog("Uložení List", iDUser, "", ID);
				return ID;
			}
			catch (Exception e)
			{
				// Errors are not rethrown: the exception goes to mLastError and -1001 is returned.
				try {if (transactionStarted) DB.RollbackTransaction();} catch{}
				mLastError = e;
				return -1001;
			}
		}
		#region vlastnosti
        [ColumnAttribute()]
		public long IdListGroup
		{
			get { return mIdListGroup;}
			set 
            {
                // Change tracking only ever turns on here; a value equal to the current one does
                // not mark the object.
                mIsChanged = mIsChanged || (value != mIdListGroup);
                mIdListGroup = value; 
            }
		}
        [ColumnAttribute()]
        public string Code
        {
            get { return mCode;}
            set 
            {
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
		[ColumnAttribute()]
		public long OrderNum
		{
			get { return mOrderNum;}
			set 
            {
                mIsChanged = mIsChanged || (value != mOrderNum);
                mOrderNum = value; 
            }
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
            // True only for the exact string "Y".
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
        /// Ukonci platnost seznamu - timto a zapise do DB
        /// </summary>
        /// <param name="idUser">ID uzivatele</param>
        /// <returns>ID seznamu</returns>
        public long EndList(long idUser)
        {
            // Set one second in the past, so queries testing @NOW BETWEEN VALIDFROM AND VALIDTO
            // stop matching this list at once; the single-argument Save then writes it.
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }

        /// <summary>
        /// Zjisti ID seznamu podle ID jeho typu a kodu seznamu.
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="Code">kod seznamu</param>
        /// <param name="IdListGroup">ID typu seznamu</param>
        /// <returns>ID seznamu nebo -1</returns>
	    public static long GetIdByCode(db.DBLib DB, string Code, long IdListGroup)
        {
            string sql = @"SELECT IDLIST
                           FROM LIST t WHERE IDLISTGROUP = @IDLISTGROUP AND CODE = @CODE";
            // pripravime parametry
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddLong("IDLISTGROUP", IdListGroup);
            pars.AddString("CODE", Code);
            // provedeme
            DataTable dtRet = DB.GetDataTable(sql, pars);
            // Several matching rows are accepted and the first is returned; the query has no ORDER
            // BY, so which row comes first is not fixed. No match gives -1.
            if (dtRet.Rows.Count > 0)
                return Convert.ToInt64(dtRet.Rows[0]["IDLIST"].ToString());
            else
                return -1;
        }
        /// <summary>
        /// Zjisti ID seznamu podle kodu jeho typu a kodu seznamu.
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="Code">kod seznamu</param>
        /// <param name="ListGroupCode">kod typu seznamu</param>
        /// <returns>ID seznamu nebo -1</returns>
	    public static long GetIdByCodeCode(db.DBLib DB, string Code, string ListGroupCode)
        {
            // USING joins on the shared IDLISTGROUP column, so the filter can take the group's
            // code instead of its ID.
            string sql = @"SELECT t.IDLIST
                           FROM LIST t JOIN LISTGROUP g USING (IDLISTGROUP) WHERE g.CODE = @GROUPCODE AND t.CODE = @CODE";
            // pripravime parametry
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("GROUPCODE", ListGroupCode);
            pars.AddString("CODE", Code);
            // provedeme
            DataTable dtRet = DB.GetDataTable(sql, pars);
            // As in GetIdByCode, the first row wins and no match gives -1.
            if (dtRet.Rows.Count > 0)
                return Convert.ToInt64(dtRet.Rows[0]["IDLIST"].ToString());
            else
                return -1;
        }
	}
	
}
