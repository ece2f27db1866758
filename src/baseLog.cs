/*
 * Maps one ID_LOG row: a record of an operation performed on some object (ID0) by a user at a
 * place, with a result value. Instances load by log ID, or through Load(idObject, operation) by
 * the newest entry for an object and operation. Static CreateLog writes a row straight from
 * parameters without building an object, and GetObjectLogs returns all of one object's rows,
 * newest first. Save follows the same transaction pattern as the other entities but makes no
 * SetLog call.
 */
using System;
using System.Data;

using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
	[TableAttribute("ID_LOG", "IDLOG")]
	public class baseLog: baseObject
	{
		private string mOperation;
		private string mNote;
		private DateTime mDateTime;
		/// <summary>
		/// The reference fields are nullable, so a row may carry no user, object, result or place.
		/// </summary>
		private long? mIdUser;
		private long? mId0;
		private long? mResult;
		private long? mIdLogPlace;
		
		/// <summary>
		/// Konstruktor baseLog.
		/// </summary>
		/// <param name="codeLanguage">jazyk, ktery se bude pouzivat pro vypis z objektu</param>
		public baseLog(db.DBLib DB, string codeLanguage) : base(DB, codeLanguage)
		{
		}
		public baseLog(db.DBLib DB, string codeLanguage, long iD) : base(DB, codeLanguage, iD)
		{
		}

		protected override void setMyEntity()
		{
			mEntity = "ID_LOG";
		}


		public override bool Load(long iD)
		{
			return base.Load (iD);
		}
		
		// novy logovani; naplni objekt podle posledniho logu daneho ID a operatoru
		public bool Load(long idObject, string operation)
		{
            // Sorted newest first, so row 0 is the latest matching entry; when two entries share a
            // DATETIME, which one comes first is not fixed.
            string sql = @"SELECT T.IDLOG 
                           FROM ID_LOG T 
                           WHERE T.ID0 = @ID0
                                 AND T.OPERATION = @OPERATION
                           ORDER BY T.DATETIME DESC ";
            // pripravime parametry
            db.ParameterCollection pars = new db.ParameterCollection(DB);
            pars.AddLong("ID0", idObject);
            pars.AddString("OPERATION", operation);
            // provedeme
            DataTable dtRet = DB.GetDataTable(sql, pars);
            // No matching entry returns false without loading anything.
            if (dtRet.Rows.Count > 0)
                return Load(Convert.ToInt64(dtRet.Rows[0]["IDLOG"]));
            else return false;
		}


		public override long Save(bool saveAlways, long iDUser)
		{
			// Returns 0 when nothing changed and saving is not forced.
			if (!mIsChanged && !saveAlways)
				return 0;
				
			bool transactionStarted = DB.BeginTransaction();
			
			try
			{
				// No SetLog call follows here, unlike in the other entities' Save.
				mID = base.Save(saveAlways, iDUser);
				
				if (transactionStarted) {DB.CommitTransaction();}
				mIsChanged = false;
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
		public string Operation
		{
			get { return mOperation;}
			set 
            {
                mIsChanged = mIsChanged || (value!=mOperation);
                mOperation = value; 
            }
		}
		[ColumnAttribute()]
		public string Note
		{
			get { return mNote;}
			set 
            {
                mIsChanged = mIsChanged || (value!=mNote);
                mNote = value; 
            }
		}
        [ColumnAttribute()]
        public DateTime DateTime
        {
            get { return mDateTime;}
            set 
            {
                mIsChanged = mIsChanged || (value!=mDateTime);
                mDateTime = value; 
            }
        }
        [ColumnAttribute()]
        public long? IdUser
        {
            get { return mIdUser;}
            set 
            {
                mIsChanged = mIsChanged || (value != mIdUser);
                mIdUser = value; 
            }
        }
        [ColumnAttribute()]
        public long? Id0
        {
            get { return mId0;}
            set 
            {
                mIsChanged = mIsChanged || (value != mId0);
                mId0 = value; 
            }
        }
        [ColumnAttribute()]
        public long? Result
        {
            get { return mResult;}
            set 
            {
                mIsChanged = mIsChanged || (value != mResult);
                mResult = value; 
            }
        }
		/// <summary>
		/// The property name differs from its column; the attribute maps it to IDPLACE, the same
		/// name CreateLog uses for its parameter.
		/// </summary>
		[ColumnAttribute("IDPLACE")]
		public long? IdLogPlace
		{
			get { return mIdLogPlace;}
			set 
			{
				mIsChanged = mIsChanged || (value != mIdLogPlace);
				mIdLogPlace = value; 
			}
		}
        #endregion
        #region ostatni
        /// <summary>
        /// Slouzi k jednoduchemu zalogovani nejake operace po provedenem ukladani objektu.
        /// </summary>
        /// <param name="DB">pouzivej stejne DB</param>
        /// <param name="LogId0">ID zalogovaneho objektu</param>
        /// <param name="LogOperation">typ logovane operace, snadne rozpoznatelny</param>
        /// <param name="IdLogUser">ID uzivatele, ktery provedl logovanou operaci</param>
        /// <param name="IdLogPlace">ID zarizeni, kde byla logovana operace</param>
        /// <param name="Note">poznamka ke zalogovane operaci</param>
        /// <param name="Result">navratova hodnota logovane operace</param>
        /// <returns>ID VYTVORENEHO LOGU </returns>
	    public static long CreateLog( 
            db.DBLib DB,
            long LogId0, 
            string LogOperation, 
            long IdLogUser, 
            long IdLogPlace, 
            string Note,
            long Result)
        {
            // Commits or rolls back only when this call reports having started the transaction.
            // The result is the new ID, or -1001 on any failure, and the exception itself is
            // discarded.
            bool transactionStarted = DB.BeginTransaction();
			
			try
			{
                db.ParameterCollection pars = new db.ParameterCollection(DB);
                pars.AddString("OPERATION", LogOperation);
                pars.AddString("NOTE", Note);
                // The timestamp comes from the local clock at insert time and is not passed in.
                pars.AddDateTime("DATETIME", DateTime.Now);
                pars.AddLong("IDUSER", IdLogUser);
                pars.AddLong("IDPLACE", IdLogPlace);
                pars.AddLong("ID0", LogId0);
                pars.AddLong("RESULT", Result);

                // Passes long.MinValue as the record ID and the fixed string "BASELOG" as the type
                // name, whereas the exception logging first obtains an ID from IdGen.
                long id = DB.InsertOrUpdateRecord("ID_LOG", "BASELOG", "IDLOG", long.MinValue, pars);

				if (transactionStarted) {DB.CommitTransaction();}
				return id;
			}
			catch
			{
				try {if (transactionStarted) DB.RollbackTransaction();} catch{}
				return -1001;
			}
        }
        /// <summary>
        /// Vraci seznam vsech logu daneho objektu serazeny od nejnovejsiho
        /// </summary>
        /// <returns></returns>
        public static DataTable GetObjectLogs(db.DBLib aDb, long aIdObject)
        {
            string sql = @"SELECT *
                           FROM ID_LOG 
                           WHERE ID0 = @ID0
                           ORDER BY DATETIME DESC ";
            // pripravime parametry
            db.ParameterCollection pars = new db.ParameterCollection(aDb);
            // Uses the passed connection rather than an instance, so it can be called without
            // loading a log object.
            pars.AddLong("ID0", aIdObject);
            // provedeme
            DataTable dtRet = aDb.GetDataTable(sql, pars);
            
            return dtRet;
        }
        #endregion
	}

}
