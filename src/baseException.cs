/*
 * Defines the exception used by the business objects, which carries a numeric return code (RetId).
 * When it is built with an owning object and LogExceptions is on, it rolls back that object's
 * database transaction and writes a row to ID_EXCEPTION. The static check helpers test a return
 * value against a rule (equal to an expected value, non-negative, positive, true) and either pass
 * it through or throw, so callers can wrap a call inline. The static constructor fills ErrorTable
 * once.
 */
using System;
using System.Collections;

namespace cz.belletix.isor.BaseObjects{
	public class baseException:Exception{
	    /// <summary>
	    /// Shared by all instances. The keys are boxed int codes, so a lookup must use an int; a
	    /// long key such as -1L would not match.
	    /// </summary>
	    public static Hashtable ErrorTable = new Hashtable();
        /// <summary>tag, ktery rika, jestli se v konstruktoru null-formu vyvolane vyjimky ma vytvorit zaznam o chybe v ID_EXCEPTION</summary>
	    public static bool LogExceptions = true;
        static baseException()
        {
	        ErrorTable.Add(-1,"Nedefinovaná chyba");
	        ErrorTable.Add(-1010,"NO UPDATE");
	        ErrorTable.Add(-1099,"NO ID LOAD");
        }
	    protected long mRetId = 0;
	    /// <summary>
	    /// Looks the code up in ErrorTable. An unknown code such as 42 gets the -1 text followed by
	    /// " (42)". Either way the logging constructor builds the exception.
	    /// </summary>
	    public baseException(int iError, baseObject oBase)
	    {
	        if (ErrorTable.ContainsKey(iError))
	            throw new baseException(ErrorTable[iError].ToString(), iError, oBase);
	        else
	            throw new baseException(ErrorTable[-1] + " (" + iError+ ")", iError, oBase);
	    }
	    
	    public baseException(string sMessage, long iRet, baseObject oBase) : base(sMessage)
        {
            mRetId = iRet;
		    if ((oBase != null) && LogExceptions)
		    {
		        db.DBLib database = oBase.DB;
                if (database != null)
                {
                    try
                    {
                        // ukoncime transakci ...
                        try
                        {
                            // Ends the object's open transaction before inserting, so the log row
                            // is not written inside the work being abandoned; a failed rollback is
                            // ignored.
                            database.RollbackTransaction();
                        }
                        catch {}
                        // budeme logovat chybu ...
                        string msg = sMessage;
                        if (oBase != null && oBase.LastError != null)
                            msg += " " + oBase.LastError.ToString();
                        db.ParameterCollection pars = new db.ParameterCollection(database);
                        // The message, with LastError appended, is cut to 1000 characters; for
                        // example, a 1200-character text keeps its first 1000.
                        pars.AddString("MESSAGE", msg.Length > 1000 ? msg.Substring(0, 1000) : msg);
                        pars.AddLong("RETVALUE", iRet);
                        pars.AddDateTime("DATEEXCEPTION", DateTime.Now);
                        if (oBase != null)
                            pars.AddLong("ID0", oBase.ID);
                        // The ID is generated per object type name, while the record is written
                        // under this exception's type name. Any failure in logging is swallowed,
                        // so the exception is still constructed.
                        long id = database.IdGen("ID_EXCEPTION", oBase.GetType().Name);
                        database.InsertOrUpdateRecord("ID_EXCEPTION", GetType().Name, "IDEXCEPTION", id, pars);
                    }
                    catch {}
                }
		    }
        }
        
        public long RetId
        {
            get
            {
                return mRetId;
            }
        }
        
        static public long ReturnCheck(long toCheck, long mustReturn, baseObject oBase)
        {
            if (toCheck != mustReturn)
                throw new baseException(String.Format("INSERT OR UPDATE must return numbe ({0}) not ({1})", mustReturn, toCheck), -1020, oBase);
            return toCheck;
        }
        
        /// <summary> vrati vstupni toCheck, pokud neni zaporny</summary>
        static public long MinusCheck(long toCheck, baseObject oBase)
        {
            return MinusCheck(toCheck, "Nespecifikovana chyba", oBase);
        }
        
        /// <summary> vrati vstupni toCheck, pokud neni zaporny</summary>
        static public long MinusCheck(long toCheck, string message, baseObject oBase)
        {
            if (toCheck < 0)
            {
                // For -5 the text gains " (-5) ", then the object's LastErrorText when LastError
                // is set. RetId is the negative value itself.
                message += " ("+toCheck+") ";
                if ((oBase != null) && (oBase.LastError != null))
                    message += oBase.LastErrorText + " ";                    
                throw new baseException(message, toCheck, oBase);
            }
                
            return toCheck;
        }
        static public long MinusZeroCheck(long toCheck, string message, baseObject oBase)
        {
            // Zero is rejected too, unlike in MinusCheck; a positive value passes through
            // unchanged.
            if (toCheck <=0)
            {
                if (toCheck == 0)
                    toCheck = -1000; // abychom pri datove chybe vratili aspon -1000, ne Ok
                message += " ("+toCheck+") ";
                if ((oBase != null) && (oBase.LastError != null))
                    message += oBase.LastErrorText + " ";                    
                throw new baseException(message, toCheck, oBase);
            }
                
            return toCheck;
        }

        static public bool BoolCheck(bool toCheck, baseObject oBase)
        {
            if (!toCheck)
                throw new baseException("false", -1, oBase);
            return toCheck;
        }
        
        static public bool BoolCheck(bool toCheck, string message, baseObject oBase)
        {
            if (!toCheck)
                throw new baseException(message, -1, oBase);
            return toCheck;
        }
	}
}
