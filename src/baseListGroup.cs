using System;
using System.Data;

using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
	/// <summary>
	/// Maps to LISTGROUP keyed by IDLISTGROUP. Groups form a tree through IdListGroupOver, where
	/// null marks a root group.
	/// </summary>
	[TableAttribute("LISTGROUP", "IDLISTGROUP")]
	public class baseListGroup : baseObject
	{
		// private properties
		private long? mIdListGroupOver;
		private string mCode;
		private string mName;
		private string mIsSystem; // Ano/Ne?
		private DateTime mValidFrom;
		private DateTime mValidTo;
		
		/// <summary>
		/// Konstruktor baseListGroup.
		/// </summary>
		/// <param name="codeLanguage">jazyk, ktery se bude pouzivat pro vypis z objektu</param>
		public baseListGroup(db.DBLib DB, string codeLanguage) : base(DB, codeLanguage)
		{
		}
		public baseListGroup(db.DBLib DB, string codeLanguage, long iD0) : base(DB, codeLanguage, iD0)
		{
		}

		protected override void setMyEntity()
		{
			mEntity = "LISTGROUP";
		}


		public override bool Load(long iD)
		{
			bool ret = base.Load (iD);
			if (ret)
			{
				mName = GetObjectName();
			}
			
			return ret;
		}

		public override long Save(bool saveAlways, long iDUser)
		{
			// Returns 0 when unchanged and -1001 on failure, keeping the exception in mLastError.
			// The commit happens only when this call began the transaction.
			if (!mIsChanged && !saveAlways)
				return 0;
				
			bool transactionStarted = DB.BeginTransaction();
			
			try
			{
				mID = base.Save(saveAlways, iDUser); 
				
				if (mID > 0)
				{
				    // The name is stored only after the row has a positive ID, inside the same
				    // transaction.
				    SetName(Name, iDUser);
				}
				
				if (transactionStarted) {DB.CommitTransaction();}
				mIsChanged = false;
				SetLog("Uložení ListGroup", iDUser, "", ID);
				return ID;
			}
			catch (Exception e)
			{
				try {if (transactionStarted) DB.RollbackTransaction();} catch{}
				mLastError = e;
				return -1001;
			}
		}
		#region vlastnosti
        [ColumnAttribute()]
		public long? IdListGroupOver
		{
			get { return mIdListGroupOver;}
			set 
            {
                mIsChanged = mIsChanged || (value != mIdListGroupOver);
                mIdListGroupOver = value; 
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

        #region listgroup
        /// <summary>
        /// Vraci hierarchicky rozdeleny typ seznamu od korene nadrazenych dle parametru, podle kodu
        /// </summary>
        /// <param name="codeLanguage">kod jazyka</param>
        /// <param name="allGroups">all groups or only valid now</param>
        /// <returns></returns>
	    public DataTable GetListGroups(string codeLanguage, bool allGroups)
        {
            return GetListGroups(codeLanguage, DateTime.Now, allGroups, string.Empty);
        }

        /// <summary>
        /// Vraci hierarchicky rozdeleny typ seznamu od korene nadrazenych dle parametru, podle kodu
        /// </summary>
        /// <param name="codeLanguage">kod jazyka</param>
        /// <param name="now">date to search validated dates</param>
        /// <param name="allGroups">all groups or only valid now</param>
        /// <returns></returns>
        public DataTable GetListGroups(string codeLanguage, DateTime now, bool allGroups)
        {
            return GetListGroups(codeLanguage, now, allGroups, string.Empty);
        }

        /// <summary>
        /// Vraci hierarchicky rozdeleny typ seznamu od korene nadrazenych dle parametru, podle kodu
        /// </summary>
        /// <param name="codeLanguage">kod jazyka</param>
        /// <param name="allGroups">all groups or only valid now</param>
        /// <param name="excludeCode">code of listgroup, wich should be exluded</param>
        /// <returns></returns>
        public DataTable GetListGroups(string codeLanguage, bool allGroups, string excludeCode)
        {
            return GetListGroups(codeLanguage, DateTime.Now, allGroups, excludeCode);
        }

        /// <summary>
        /// Vraci hierarchicky rozdeleny typ seznamu od korene nadrazenych dle parametru, podle kodu
        /// </summary>
        /// <param name="codeLanguage">kod jazyka</param>
        /// <param name="now">date to search validated dates</param>
        /// <param name="allGroups">all groups or only valid now</param>
        /// <param name="excludeCode">code of listgroup, wich should be exluded</param>
        /// <returns></returns>
        public DataTable GetListGroups(string codeLanguage, DateTime now, bool allGroups, string excludeCode)
        {
            DataTable dt;
            // The validity filter and its NOW parameter are added together. When allGroups is
            // true, neither appears, so the SQL placeholders and the parameters always match.
            string validity = allGroups ? string.Empty : " AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO ";
            // A null or empty excludeCode adds no filter. The same clause goes into both the root
            // query and the child query.
            string exclude = string.IsNullOrEmpty(excludeCode)? string.Empty: " AND CODE <> @EXCLCODE ";
            string order = @" ORDER BY t.CODE";
            // Root rows carry level 0 in the first column. The child query's @PAR_LEVEL is not
            // added to pars here.
            string sql =
                @"SELECT 0, t.*,
                        GetObjectName(t.IDLISTGROUP, @LANGUAGE) AS NAME
						FROM LISTGROUP t
						WHERE t.IDLISTGROUPOVER IS NULL " + validity + exclude + order;
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("LANGUAGE", codeLanguage);
            if (!allGroups)
                pars.AddDateTime("NOW", now);
            if (!string.IsNullOrEmpty(excludeCode))
                pars.AddString("EXCLCODE", excludeCode);
			string sqlChild =
					@"SELECT @PAR_LEVEL, t.*,
								GetObjectName(t.IDLISTGROUP, @LANGUAGE) AS NAME
								FROM LISTGROUP t WHERE t.IDLISTGROUPOVER IS NOT NULL " + validity + exclude + order;
           
            // One parameter collection serves both queries, so both must use the same parameter
            // names. Children are matched by IDLISTGROUPOVER against IDLISTGROUP.
            dt = DB.GetHierarchy(sql, pars, sqlChild, pars, "IDLISTGROUP", "IDLISTGROUPOVER"); 
            
            return dt;
        }

        /// <summary>
        /// vraci seznam validnich poloziek daneho Listu, pouziva se ve select
        /// </summary>
        /// <returns></returns>
        public DataTable GetValidLists()
        {
            return GetValidLists(DateTime.Now);
        }
        /// <summary>
        /// vraci seznam validnich poloziek daneho Listu, pouziva se ve select
        /// </summary>
        /// <param name="now">current day</param>
        /// <returns></returns>
        public DataTable GetValidLists(DateTime now)
        {
            string sql = @"SELECT t.*, GetObjectName(t.IDLIST, @LANGUAGE) AS NAME
							FROM LIST t WHERE t.IDLISTGROUP = @IDLISTGROUP
							AND @NOW BETWEEN t.VALIDFROM AND t.VALIDTO";
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("LANGUAGE", CodeLanguage);
            // Uses this object's own ID and CodeLanguage, so the group must already have an ID for
            // any rows to match.
            pars.AddLong("IDLISTGROUP", ID);
            pars.AddDateTime("NOW", now);
            
            DataTable dt = DB.GetDataTable(sql, pars);
            return dt;
        }
        /// <summary>
        /// vraci seznam VSECH poloziek daneho Listu, pouziva se ve select
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllLists()
        {
            string sql = @"SELECT t.*, GetObjectName(t.IDLIST, @LANGUAGE) AS NAME
							FROM LIST t WHERE t.IDLISTGROUP = @IDLISTGROUP";
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("LANGUAGE", CodeLanguage);
            pars.AddLong("IDLISTGROUP", ID);
            
            DataTable dt = DB.GetDataTable(sql, pars);
            return dt;
        }
        /// <summary>
        /// Ukonci platnost typu seznamu - timto a zapise do DB
        /// </summary>
        /// <param name="idUser">ID uzivatele</param>
        /// <returns>ID typu seznamu</returns>
        public long EndListGroup(long idUser)
        {
            // Ends validity one second before now, so the group is excluded by BETWEEN checks at
            // the current time.
            ValidTo = DateTime.Now.AddSeconds(-1);
            return Save(idUser);
        }
 
        /// <summary>
        /// Zjisti ID typu seznamu podle kodu
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="Code">kod typu seznamu</param>
        /// <returns></returns>
	    public static long GetListGroupByCode(db.DBLib DB, string Code)
        {
            string sql = @"SELECT IDLISTGROUP
                        FROM LISTGROUP WHERE CODE = @CODE";
            // pripravime parametry
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddString("CODE", Code);
            // provedeme
            DataTable dtRet = DB.GetDataTable(sql, pars);
            // If duplicate codes exist, the first row returned wins. Returns -1 when the code is
            // not found.
            if (dtRet.Rows.Count > 0)
                return Convert.ToInt64(dtRet.Rows[0]["IDLISTGROUP"].ToString());
            else
                return -1;
        }
        /// <summary>
        /// Nalezne nejvyssi ORDERNUM v tabulce LIST pro ID zadaneho LISTGROUP
        /// </summary>
        /// <param name="DB"></param>
        /// <param name="idListGroup"></param>
        /// <returns></returns>
        public static long GetListGroupMaxOrdernum(db.DBLib DB, long idListGroup)
        {
            // NVL turns an empty group into 0. No lists gives 0, and a highest ORDERNUM of 7 gives
            // 7.
            string sql = @"SELECT NVL(MAX(ORDERNUM), 0)
                        FROM LIST WHERE IDLISTGROUP = @IDG";
            // pripravime parametry
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddLong("IDG", idListGroup);
            // provedeme
            return DB.GetLongResult(sql, pars);
        }
        
        
        #endregion
	}
	
}
