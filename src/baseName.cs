/*
 * Maps one NAM_NAME row, holding a name and a short name, to an object with change tracking; Save
 * writes it in a transaction and logs the save.
 */
using System;

using cz.belletix.db.Mapping;

namespace cz.belletix.isor.BaseObjects
{
	[TableAttribute("NAM_NAME", "IDNAME")]
	public class baseName: baseObject
	{
		private string mName;
		private string mShortname;
		
		/// <summary>
		/// Konstruktor baseName.
		/// </summary>
		/// <param name="codeLanguage">jazyk, ktery se bude pouzivat pro vypis z objektu</param>
		public baseName(db.DBLib DB, string codeLanguage) : base(DB, codeLanguage)
		{
		}
		public baseName(db.DBLib DB, string codeLanguage, long iD0) : base(DB, codeLanguage, iD0)
		{
		}
		#region vlastnosti
		[ColumnAttribute()]
		public string Name
		{
			get { return mName;}
			set 
			{
				// Once true, the flag stays set; assigning an equal value does not set it.
				mIsChanged = mIsChanged || (value!=mName);
				mName = value; 
			}
		}
		[ColumnAttribute()]
		public string Shortname
		{
			get { return mShortname;}
			set 
			{
				mIsChanged = mIsChanged || (value!=mShortname);
				mShortname = value; 
			}
		}
		#endregion
		
		protected override void setMyEntity()
		{
			mEntity = "NAM_NAME";
		}

		public override bool Load(long iD)
		{
			return base.Load (iD);
		}

		public override long Save(bool saveAlways, long iDUser)
		{
			// Returns 0 without a database call when nothing changed and saveAlways is false.
			if (!mIsChanged && !saveAlways)
				return 0;
				
			bool transactionStarted = DB.BeginTransaction();
			
			try
			{
				mID = base.Save(saveAlways, iDUser);
				
				if (transactionStarted) {DB.CommitTransaction();}
				mIsChanged = false;
				SetLog("Uložení Name", iDUser, "", ID);
				return ID;
			}
			catch (Exception e)
			{
				// A failure rolls back only a transaction this call started, keeps the exception
				// in mLastError and returns -1001.
				try {if (transactionStarted) DB.RollbackTransaction();} catch{}
				mLastError = e;
				return -1001;
			}
		}
	}
}
