namespace cz.belletix.isor.BaseObjects {
    using System;
    using System.Collections.Generic;
	using cz.belletix.db;
	using cz.belletix.db.Mapping;
	using System.Data;
	using System.Collections;
	using System.Text;
	using System.Xml.Serialization;
	/// <summary>
	/// Základni objekt, ze ktejého dědí všechny ostatní objekty. Obsahuje označení jazyka, DB, ID, a entitu, 
	/// informaci zda je načten, informaci na změně objektu na DB, informace o poslední chybě
	/// </summary>
	public abstract class baseObject {

		#region DataAccess normalizace - Týká se read-only vlastností načítaných v baseObject

		protected string					mCodeLanguage;
		protected DBLib						mDB;
		protected long						mID;
		protected string					mEntity;
		protected bool						mIsLoaded;

		protected abstract void			setMyEntity();

		#endregion

		#region DataAccess normalizace - Týká se vlastností, které nejsou součástí DB

		protected Exception				mLastError = null;
		#endregion

		#region Týká se vlastností, které nejsou součástí DB ani DataAccess normalizace
		protected bool					mIsChanged = false;
		protected bool					mIsIDForced = false;
		#endregion


		#region DataAccess normalizace - Metody spojené se vznikem třídy s DataAccess normalizací

		/// <summary>
		/// Inicializuj baseObject standardně (použij kod jazyka "CZ" a neprováděj load)
		/// </summary>
		public baseObject() : this(null, "CZ") { }

		/// <summary>
		/// Inicializuj baseObject (neprováděj load)
		/// </summary>
		/// <param name="DB">Data access knihovna</param>
		/// <param name="codeLanguage">Kód jazyka, ktery se použije pro data</param>
		public baseObject(DBLib DB, string codeLanguage) {
			mCodeLanguage = codeLanguage;
			mDB = DB;
			setMyEntity();

			mID = 0;
		}

		/// <summary>
		/// Inicializuj parametry a proveď load
		/// </summary>
		/// <param name="DB">Data access knihovna</param>
		/// <param name="codeLanguage">Kód jazyka, ktery se použije pro data</param>
		/// <param name="iD">ID načítaného objektu</param>
		public baseObject(DBLib DB, string codeLanguage, long iD) {
			mCodeLanguage = codeLanguage;
			mDB = DB;
			setMyEntity();

			Load(iD);
		}

		#endregion


		#region DataAccess normalizace - R/O vlastnosti třídy - Týká se vlastností, které mají v normalizaci r/o

		/// <summary>
		/// Kod jazyka, ktery se použije pro textová data. Lze nastavit pouze v konstruktoru
		/// </summary>
		public string CodeLanguage {
			get { return mCodeLanguage; }
		}
		/// <summary>
		/// Data access knihovna
		/// </summary>
		public DBLib DB {
			get { return mDB; }
		}

		/// <summary>
		/// ID loaded instance z DB
		/// </summary>
		public long ID {
			get { return mID; }
		}

		/// <summary>
		/// Kód entity z DB, ze které je objekt obsazen
		/// </summary>
		public string Entity {
			get { return mEntity; }
		}
		#endregion

		#region DataAccess normalizace - R/O vlastnosti třídy - Týká se vlastností, které nemají v normalizaci r/o

		/// <summary>
		/// Posledni chyba, která byla zachycena
		/// </summary>
		public Exception LastError {
			get { return mLastError; }
		}

		/// <summary>
		/// Objekt je načtený 
		/// </summary>
		public bool IsLoaded {
			get { return mIsLoaded; }
		}

		/// <summary>
		/// Objekt je změněný
		/// </summary>
		public bool IsChanged {
			get { return mIsChanged; }
		}

		/// <summary>
		/// Je forcované ID pro vložení na DB
		/// </summary>
		public bool IsIDForced {
			get { return mIsIDForced; }
		}

		/// <summary>
		/// Posledni chyba, která byla zachycena - Message
		/// </summary>
		public string LastErrorMessage {
			get { return mLastError.Message; }
		}

		/// <summary>
		/// Posledni chyba, která byla zachycena - ToString()
		/// </summary>
		public string LastErrorText {
			get { return mLastError.ToString(); }
		}
		#endregion

		#region DataAccess normalizace - Standardní metody z normalizace
		/// <summary>
		/// Standardni metoda pro načtení objektu z DB na základě ID
		/// </summary>
		/// <param name="iD"></param>
		/// <returns></returns>
		public virtual bool Load(long iD) {
			DB.LoadRecord(this, iD);
			mIsChanged = false;
			mIsLoaded = true;
			mID = iD;

			if (!GetType().Name.Equals("basePropertyValue")) {
				LoadValues();
			}
			return true;
		}

		/// <summary>
		/// Standardni opětovné načtení instance z DB. Spustí Load s ID aktuální instance
		/// </summary>
		/// <param name="iD"></param>
		/// <returns></returns>
		public bool Reload(long iD) {
			return BoolCheck(Load(ID)); 
		}

		/// <summary>
		/// Standardní metoda pro uložení objektu na DB, zde bez uložení na iDUser, pokud je nastavena proměnná, která tuto hodnotu obsahuje
		/// </summary>
		/// <param name="saveAlways"></param>
		/// <param name="iDUser"></param>
		/// <returns></returns>
		public virtual long Save(bool saveAlways, long iDUser) {
			if (!mIsChanged && !saveAlways) {
				return 0;
			} else {
				mID = DB.InsertOrUpdateRecord(this, ID, false);
				return mID;
			}
		}

		/// <summary>
		/// Standardní metoda pro uložení objektu na DB
		/// </summary>
		/// <param name="iDUser"></param>
		/// <returns></returns>
		public long Save(long iDUser) {
			return Save(false, iDUser);
		}

		/// <summary>
		/// Standardní metoda pro uložení objektu na DB
		/// </summary>
		/// <returns></returns>
		public long Save() {
			return Save(0);
		}


        /// <summary>
        /// Nastavi ID objektum, jako ID vyuzjici generator a zaroven vraci toto ID
        /// </summary>
        /// <returns></returns>
        protected long setNewId()
        {
            long idGen = DB.IdGen(this.Entity, this.GetType().Name);
            this.mID = idGen;
            return idGen;
        }

		/// <summary>
		/// Nastaví ID objektu na zadane ID, označí, že je ID pro vložení na DB forsováno. Nelze zadat ID&lt;=0
		/// </summary>
		/// <param name="iD"></param>
		public void SetForceID(long iD) {
			if (iD > 0) {
				mID = iD;
				mIsIDForced = true;
			}
		}
		#endregion

		#region baseException - Metody normalizace týkající se ověřování hodnot s vyvoláním chyby

		/// <summary>
		/// Vrací při false vyvolaná vyjimku standardním hlášením
		/// </summary>
		/// <param name="b"></param>
		/// <returns></returns>
		public bool BoolCheck(bool b) {
			return baseException.BoolCheck(b, this);
		}

		/// <summary>
		/// Vrací při false vyvolaná vyjimku vlastním hlášením
		/// </summary>
		/// <param name="b"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public bool BoolCheck(bool b, string message) {
			return baseException.BoolCheck(b, message, this);
		}

		/// <summary>
		/// Vrací při  p &lt; 0 vyvolaná vyjimku standardním hlášením
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public long MinusCheck(long p) {
			return baseException.MinusCheck(p, this);
		}

		/// <summary>
		/// Vrací při p &lt; 0 vyvolaná vyjimku vlastním hlášením
		/// </summary>
		/// <param name="p"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public long MinusCheck(long p, string message) {
			return baseException.MinusCheck(p, message, this);
		}

		#endregion

		#region Metody týkající se relaci
		/// <summary>
		/// Vrací všechny relationships objektu pro zadaný roletype a roletypegroup. Pro myPosition 0 hledá objekt v ID0, pro 1 v ID1.
		/// </summary>
		/// <param name="myPosition">Může nabývat pouze hodnot 0 nebo 1</param>
		/// <param name="roleTypeCode"></param>
		/// <param name="roleTypeGroup"></param>
		/// <returns></returns>
		public DataTable GetRelationships(byte myPosition, string roleTypeCode, string roleTypeGroup) {
			string query = "SELECT * FROM ID_RELATIONSHIPROLE t WHERE ";
			if (myPosition == 0) {
				query += "t.ID0 = ";
			} else if (myPosition == 1) {
				query += "t.ID1 = ";
			} else {
				throw new OverflowException("myPosition může nabývat pouze hodnot 0 či 1.");
			}
			query += "@IDOBJECT AND t.IDROLETYPE = ";
			query += "(SELECT IDROLETYPE FROM ID_ROLETYPE WHERE CODE = @ROLETYPECODE ";
			query += "AND IDROLETYPEGROUP = (SELECT IDROLETYPEGROUP FROM ID_ROLETYPEGROUP WHERE CODE = @ROLETYPEGROUPCODE))";

			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddLong("IDOBJECT", ID);
			pc.AddString("ROLETYPECODE", roleTypeCode);
			pc.AddString("ROLETYPEGROUPCODE", roleTypeGroup);

			return DB.GetDataTable(query, pc);
		}


		/// <summary>
		/// Novy vztah 
		/// </summary>
		/// <param name="myPosition"></param>
		/// <param name="idSec"></param>
		/// <param name="codeRoleType"></param>
		/// <param name="roleTypeGroup"></param>
		/// <returns></returns>
		public long NewIdToRelationship(byte myPosition, long idSec, string codeRoleType, string roleTypeGroup) {

			// 0) vytvoř relaci
			baseRelationship baseRel = new baseRelationship(DB, this.CodeLanguage);

			// 1) nastav zavisla ID
			if (myPosition == 0) {
				baseRel.Id0 = this.ID;
				baseRel.Id1 = idSec;
			} else if (myPosition == 1) {
				baseRel.Id0 = idSec;
				baseRel.Id1 = this.ID;
			} else {
				throw new OverflowException("myPosition může nabývat pouze hodnot 0 či 1.");
			}

			// 2) nastav typ relace
			baseRel.SetRoleType(codeRoleType, roleTypeGroup);

			// 3) nastav datum platnosti
			baseRel.ValidFrom = DateTime.Now;
			baseRel.ValidTo = new DateTime(2999, 1, 1);

			// 4) Ulož
			MinusCheck(baseRel.Save());

			return baseRel.ID;
		}

		/// <summary>
		/// Pokud relationship existuje, nastaví jej na zadané ID. Jinak založí nový vztah.
		/// </summary>
		/// <param name="myPosition"></param>
		/// <param name="idSec"></param>
		/// <param name="codeRoleType"></param>
		/// <param name="roleTypegroup"></param>
		/// <returns></returns>
		public long SetIdToRelationship(byte myPosition, long idSec, string codeRoleType, string roleTypegroup) {

			// podívej se, zdali vztah není vytvořen
			baseRelationship rel = new baseRelationship(DB, this.CodeLanguage);
			if (rel.Load(myPosition, this.ID, codeRoleType, roleTypegroup)) {
				// relationship je, nastav z tohoto vztahu
				if (myPosition == 0) {
					rel.Id0 = this.ID;
					rel.Id1 = idSec;
				} else {
					rel.Id1 = this.ID;
					rel.Id0 = idSec;
				}
				rel.ValidTo = new DateTime(2999, 1, 1);

				// ulož 
				MinusCheck(rel.Save());

				// hotový
				return rel.ID;
			} else {
				// nadefinuj nový vztah
				return NewIdToRelationship(myPosition, idSec, codeRoleType, roleTypegroup);
			}
		}

		/// <summary>
		/// Ukončí platnost všech relationships objektu daného typu. Vrací 1 v pořádku (i když žádný vztah nebyl nalezen), -1 v případě chyby.
		/// </summary>
		/// <param name="myPosition"></param>
		/// <param name="codeRoleType"></param>
		/// <param name="roleTypegroup"></param>
		/// <returns></returns>
		public long EndRelationship(byte myPosition, string codeRoleType, string roleTypegroup) {
			try {
				DataTable dt = GetRelationships(myPosition, codeRoleType, roleTypegroup);
				baseRelationship rel;
				foreach (DataRow dr in dt.Rows) {
					rel = new baseRelationship(DB, this.CodeLanguage);
					if (rel.Load(Convert.ToInt64(dr["IDRELATIONSHIPROLE"].ToString()))) {
						rel.ValidTo = DateTime.Now.AddSeconds(-1);
						MinusCheck(rel.Save());
					}
				}
				return 1;
			} catch {
				return -1;
			}
		}

		/// <summary>
		/// Ukončí platnost relationship na základě 2 ID a typu vztahu
		/// </summary>
		/// <param name="id0"></param>
		/// <param name="id1"></param>
		/// <param name="idRoleType"></param>
		/// <returns></returns>
		public long EndRelationship(long id0, long id1, long idRoleType) {
			try {
				baseRelationship rel = new baseRelationship(DB, this.CodeLanguage);
				if (!rel.Load(id0, id1, idRoleType, false)) return 0;
				rel.ValidTo = DateTime.Now.AddSeconds(-1);
				return MinusCheck(rel.Save());
			} catch {
				return -1;
			}
		}
		#endregion

		#region Vlastnosti

		/// <summary>
		/// Metoda vraci hodnotu dane vlastnosti. Hodnoty se nacitaji v LoadValue(), takze metoda vraci hodnoty ze seznamu
		/// </summary>
		/// <param name="propertyCode">Kód vlastnosti pro který se má vrátit hodnota.</param>
		/// <returns></returns>
		public basePropertyValue GetValue(string propertyCode) {
			if (mValues != null && mValues.Contains(propertyCode)) return (basePropertyValue)mValues[propertyCode];
			else return null;
		}

		/// <summary>
		/// Testuje, zdali hodnota s daným kódem existuje. Pokud ne, je založena a nastavena danou hodnotou. Pokud ano, je hodnota
		/// nastavena danou hodnotou.
		/// </summary>
		/// <param name="propertyCode">Kód vlastnosti</param>
		/// <param name="value">Hodnota</param>
		/// <returns></returns>
		protected long SetValue(string propertyCode, object value) {
			// test, zdali hodnota existuje
			basePropertyValue propVal = new basePropertyValue(DB, CodeLanguage);
			if (!propVal.Load(this.ID, propertyCode)) {
				// neexistuje, vytvoř ji
				return NewValue(propertyCode, value);
			} else {
				// existuje, nastav hodnotu

				// najdi informace o vlastnosti jako taková
				baseProperty prop = new baseProperty(DB, CodeLanguage);
				if (!prop.Load(baseProperty.GetIdPropertyByCode(DB, propertyCode))) {
					return -1;
				}
				// postav k vlastnosti hodnotu
				SetValueObject(propVal, prop.DataType, value);
				// uloz
				MinusCheck(propVal.Save());
				
				// prida novou hodnotu do kolekce, pripadne nahradi puvodni
				if (GetValue(propertyCode) == null) {
					mValues.Add(propertyCode, propVal);
				} else {
					mValues[propertyCode] = propVal;
				}

				return propVal.ID;
			}
		}

		public long SetValue(string propertyCode, object value, long idUser) {
			SetLog(string.Format("Nastavení hodnoty s kódem {0}", propertyCode), idUser, "", ID);
			return SetValue(propertyCode, value);
		}

		/// <summary>
		/// Vytvoří novou hodnotu s daným kódem a danou hodnotou. Předpokládá se, že hodnota s daným kódem neexistuje. V tomto případě
		/// Je vyhozena chyba.
		/// </summary>
		/// <param name="propertyCode">Kód vlastnosti</param>
		/// <param name="value">Hodnota</param>
		/// <returns></returns>
		protected long NewValue(string propertyCode, object value) {
			basePropertyValue propVal = new basePropertyValue(DB, CodeLanguage);
			if (propVal.SetIdProperty(propertyCode) > 0) {
				propVal.ValidFrom = DateTime.Now;
				propVal.ValidTo = new DateTime(2999, 1, 1);
				propVal.Id0 = this.ID;
				// najdi informace o vlastnosti jako taková
				baseProperty prop = new baseProperty(DB, CodeLanguage);
				if (!prop.Load(baseProperty.GetIdPropertyByCode(DB, propertyCode))) {
					return -1;
				}

				// postav k vlastnosti hodnotu
				SetValueObject(propVal, prop.DataType, value);
				// uloz
				MinusCheck(propVal.Save());

				// prida novou hodnotu do seznamu
				mValues.Add(propertyCode, propVal);

				return propVal.ID;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Ukončí platnost hodnoty s daným kódem vlastnosti
		/// </summary>
		/// <param name="propertyCode"></param>
		/// <returns></returns>
		protected long EndValue(string propertyCode) {
			basePropertyValue propVal = new basePropertyValue(DB, CodeLanguage);
			if (propVal.SetIdProperty(propertyCode) > 0) {
				propVal.Load(ID, propertyCode);

				propVal.ValidTo = DateTime.Now.AddSeconds(-1);
				MinusCheck(propVal.Save());
				return propVal.ID;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Nastaví objektu value hodnotu dle hodnoty typu propertyType
		/// </summary>
		/// <param name="mValue">PropertyValue objekt</param>
		/// <param name="propertyType">DataType vlastnosti</param>
		/// <param name="value">Hodnota</param>
		public void SetValueObject(basePropertyValue mValue, string propertyType, object value) {
			/*  Where datatype is the basic data type of the property value: S-String, T-Text, D-Date, N-Number, 
			 *  B-BLOB, L-List. Any new values can be added.  */
			switch (propertyType) {
				case "S":
					mValue.StringValue = value.ToString();
					break;
				case "T":
					mValue.TextValue = value.ToString();
					break;
				case "N":
					mValue.NumberValue = Convert.ToDecimal(value);
					break;
				case "D":
					mValue.DateValue = Convert.ToDateTime(value);
					break;
				case "B":
					mValue.BlobValue = (byte[])value;
					break;
				case "L":
					mValue.IdList = Convert.ToInt64(value);
					break;
				default:
					throw new Exception(string.Format("Nenalezen type ({0})", propertyType));
			}
		}

		/// <summary>
		/// Testuje, zdali vlastnost s daným kódem existuje.
		/// </summary>
		/// <param name="propertyCode">Kód vlastnosti</param>
		/// <returns></returns>
		public bool ExistValue(string propertyCode) {
			return mValues.ContainsKey(propertyCode);
		}

		/// <summary>
		/// Ziska list kodu vlastnosti, ktere jsou v hashovane tabulce hodnot
		/// </summary>
		/// <returns></returns>
		public List<string> GetPropertyList() {
			List<string> ret = new List<string>();

			if (mValues != null) {
				IEnumerator keys = mValues.Keys.GetEnumerator();
				while (keys.MoveNext()) ret.Add(keys.Current.ToString());
			}

			return ret;
		}

		#endregion

		#region Zápis do logu

		/// <summary>
		/// Vytvoření záznamu do LOG tabulky
		/// </summary>
		/// <param name="operation"></param>
		/// <param name="iDUser"></param>
		/// <param name="note"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public long SetLog(string operation, long iDUser, string note, long result) {
			baseLog log = new baseLog(DB, CodeLanguage);

			log.Operation = operation.Length > 18 ? operation.Substring(0, 18) : operation;
			log.IdUser = iDUser;
			log.Note = note;
			log.Result = result;
			log.DateTime = DateTime.Now;
			log.IdPlace = IdPlace;
			log.IdLogPlace = IdPlace;
			log.Id0 = ID;

			MinusCheck(log.Save(iDUser));

			return log.ID;
		}
		#endregion

		#region IdPlace

		/// <summary>
		/// ID místa
		/// </summary>
		protected long mIdPlace = 0;
		public long IdPlace {
			get { return mIdPlace; }
			set { mIdPlace = value; }
		}

		#endregion
		#region Metody pro práci s názvy (NAME)

		/// <summary>
		/// Vytvoření nového jména
		/// </summary>
		/// <param name="name"></param>
		/// <param name="idUser"></param>
		/// <returns></returns>
		public long SetName(string name, long idUser) {
			return SetName(DB, CodeLanguage, ID, name, idUser, IdPlace);
		}

		/// <summary>
		/// Vytvoření nového jména - statická funkce
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="codeLanguage"></param>
		/// <param name="idObject"></param>
		/// <param name="name"></param>
		/// <param name="idUser"></param>
		/// <param name="idPlace"></param>
		/// <returns></returns>
		public static long SetName(DBLib DB, string codeLanguage, long idObject, string name, long idUser, long idPlace) {
			baseName bName = new baseName(DB, codeLanguage);
			baseObjectName objName = new baseObjectName(DB, codeLanguage);
			objName.LoadByIdObject(idObject);
			if (objName.ID > 0) {
				bName.Load(objName.IdName);
			} else {
				objName = new baseObjectName(DB, codeLanguage);
			}

			bool isEmpty = string.IsNullOrEmpty(name);

			long idNewName = 0;
			if (!isEmpty) {
				bName.Name = name;
				bName.Shortname = name.Length > 30 ? name.Substring(0, 30) : name;
				bName.IdPlace = idPlace;
				baseException.MinusCheck(bName.Save(idUser), bName);

				idNewName = bName.ID;
			}

			if (objName.ID > 0 || idNewName > 0) {
				objName.SetIdLanguage(codeLanguage);
				objName.Id0 = idObject;
				if (idNewName > 0) {
					objName.IdName = idNewName;
					objName.ValidTo = new DateTime(2999, 1, 1);
				} else {
					objName.ValidTo = DateTime.Now.AddSeconds(-1);
				}
				objName.ValidFrom = DateTime.Now;
				objName.IdPlace = idPlace;

				baseException.MinusCheck(objName.Save(idUser), objName);
			}

			return objName.ID;
		}
		#endregion

		#region Stavy
		/// <summary>
		/// Ukončí platnost aktuálního stavu objektu, pokud nějaký existuje a nastaví platnost nového stavu objektu. Stav je v library STATES
		/// </summary>
		/// <param name="stateCode">Kód stavu</param>
		public long SetState(string stateCode) {
			baseObjectState targetState = new baseObjectState(DB, CodeLanguage);
			if (targetState.LoadByIdObject(this.ID)) {
				// objekt jiz nejaky stav ma, zkontroluj, jestli je stejny jako ten, ktery
				// se ma nastavit. pokud ano, vrat jeho ID
				baseList currentStateList = new baseList(DB, CodeLanguage);
				if (currentStateList.Load(targetState.IdStateType)) {
					if (currentStateList.Code.ToUpper() == stateCode.ToUpper())
						return targetState.ID;
				} else {
					throw new Exception(string.Format("Kód stavu {0} není v číselníku", stateCode));
				}

				// nastav end date na aktuální stav
				targetState.ValidTo = DateTime.Now.AddSeconds(-1);
				MinusCheck(targetState.Save());

				// založ nový stav
				baseObjectState newState = new baseObjectState(DB, CodeLanguage);
				newState.ValidFrom = DateTime.Now;
				newState.ValidTo = new DateTime(2999, 1, 1);
				newState.Id0 = ID;
				newState.IdStateType = baseList.GetIdByCode(DB, stateCode, baseListGroup.GetListGroupByCode(DB, "STATES"));
				if (newState.IdStateType > 0) {
					MinusCheck(newState.Save());
					return newState.ID;
				} else {
					throw new Exception(string.Format("Kód stavu {0} není v číselníku", stateCode));
				}
			} else {
				// založ nový stav
				baseObjectState newState = new baseObjectState(DB, CodeLanguage);
				newState.ValidFrom = DateTime.Now;
				newState.ValidTo = new DateTime(2999, 1, 1);
				newState.Id0 = ID;
				newState.IdStateType = baseList.GetIdByCode(DB, stateCode, baseListGroup.GetListGroupByCode(DB, "STATES"));
				if (newState.IdStateType > 0) {
					MinusCheck(newState.Save());
					return newState.ID;
				} else {
					throw new Exception(string.Format("Kód stavu {0} není v číselníku", stateCode));
				}
			}
		}

		/// <summary>
		/// Ukončí platnost aktuálního stavu objektu, pokud nějaký existuje a nastaví platnost nového stavu objektu. Stav je v library specifické pro objekt
		/// </summary>
		/// <param name="stateCode">Kód stavu</param>
		public long SetState(string stateCode, string stateGroupCode) {
			baseObjectState targetState = new baseObjectState(DB, CodeLanguage);
			if (targetState.LoadByIdObject(this.ID)) {
				// objekt jiz nejaky stav ma, zkontroluj, jestli je stejny jako ten, ktery
				// se ma nastavit. pokud ano, vrat jeho ID
				baseList currentStateList = new baseList(DB, CodeLanguage);
				if (currentStateList.Load(targetState.IdStateType)) {
					if (currentStateList.Code.ToUpper() == stateCode.ToUpper())
						return targetState.ID;
				} else {
					throw new Exception(string.Format("Kód stavu {0} není v číselníku {1}", stateCode, stateGroupCode));
				}

				// nastav end date na aktuální stav
				targetState.ValidTo = DateTime.Now.AddSeconds(-1);
				MinusCheck(targetState.Save());

				// založ nový stav
				baseObjectState newState = new baseObjectState(DB, CodeLanguage);
				newState.ValidFrom = DateTime.Now;
				newState.ValidTo = new DateTime(2999, 1, 1);
				newState.Id0 = ID;
				newState.IdStateType = baseList.GetIdByCode(DB, stateCode, baseListGroup.GetListGroupByCode(DB, stateGroupCode));
				if (newState.IdStateType > 0) {
					MinusCheck(newState.Save());
					return newState.ID;
				} else {
					throw new Exception(string.Format("Kód stavu {0} není v číselníku {1}", stateCode, stateGroupCode));
				}
			} else {
				// založ nový stav
				baseObjectState newState = new baseObjectState(DB, CodeLanguage);
				newState.ValidFrom = DateTime.Now;
				newState.ValidTo = new DateTime(2999, 1, 1);
				newState.Id0 = ID;
				newState.IdStateType = baseList.GetIdByCode(DB, stateCode, baseListGroup.GetListGroupByCode(DB, stateGroupCode));
				if (newState.IdStateType > 0) {
					MinusCheck(newState.Save());
					return newState.ID;
				} else {
					throw new Exception(string.Format("Kód stavu {0} není v číselníku {1}", stateCode, stateGroupCode));
				}
			}
		}

		#endregion

		#region Práce s generátorem

		/// <summary>
		/// Vygeneruje nový kód objektu se zadaným prefixem a délkou
		/// </summary>
		/// <param name="codePrefix"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public string GenNewObjectCode(string codePrefix, int length) {
			string sql = "SELECT GenNewObjectCode(@CODEPREFIX, @LENGTH) FROM DUAL";
			ParameterCollection coll = new ParameterCollection(DB);
			coll.AddString("CODEPREFIX", codePrefix);
			coll.AddInt("LENGTH", length);

			return DB.GetResult(sql, coll);
		}

		/// <summary>
		/// Vygeneruje nový kód objektu se zadaným prefixem a délkou
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="codePrefix"></param>
		/// <param name="length"></param>
		/// <returns></returns>
		public static string GenNewObjectCode(DBLib DB, string codePrefix, int length) {
			string sql = "SELECT GenNewObjectCode(@CODEPREFIX, @LENGTH) FROM DUAL";
			ParameterCollection coll = new ParameterCollection(DB);
			coll.AddString("CODEPREFIX", codePrefix);
			coll.AddInt("LENGTH", length);

			return DB.GetResult(sql, coll);
		}
		#endregion

		#region Povolené vlastnosti

		/// <summary>
		/// Vrací adresář povolených vlastností
		/// </summary>
		/// <returns></returns>
		public DataTable GetAllowedProperties() {
			return this.GetAllowedProperties(DateTime.Now);
		}

		/// <summary>
		/// Vrací adresář povolených vlastností ( stanovuje podle zadaného data )
		/// </summary>
		/// <param name="now"></param>
		/// <returns></returns>
		public DataTable GetAllowedProperties(DateTime now) {
			return GetAllowedProperties(DB, mCodeLanguage, mID, now);
		}

		/// <summary>
		/// Vrací adresář povolených vlastností
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="codeLanguage"></param>
		/// <param name="idObject"></param>
		/// <returns></returns>
		public static DataTable GetAllowedProperties(DBLib DB, string codeLanguage, long idObject) {
			return GetAllowedProperties(DB, codeLanguage, idObject, DateTime.Now);
		}

		/// <summary>
		/// Vrací adresář povolených vlastností dle zadaného data
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="codeLanguage"></param>
		/// <param name="idObject"></param>
		/// <param name="now"></param>
		/// <returns></returns>
		public static DataTable GetAllowedProperties(DBLib DB, string codeLanguage, long idObject, DateTime now) {
			string sql = @"SELECT ap.*, p.CODE, GetObjectName(p.IDPROPERTY, @LANCODE) as NAME
							FROM ALLOWEDPROPERTY ap
							JOIN PROPERTY p ON (ap.IDPROPERTY = p.IDPROPERTY)
							WHERE ap.ID0 = @ID0 
								AND @NOW BETWEEN ap.VALIDFROM AND ap.VALIDTO
                                AND @NOW BETWEEN p.VALIDFROM AND p.VALIDTO
							ORDER BY p.CODE";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddLong("ID0", idObject);
			pc.AddDateTime("NOW", now);
			pc.AddString("LANCODE", codeLanguage);

			return DB.GetDataTable(sql, pc);
		}

		/// <summary>
		/// Pridá povolenou vlastnost. Vrací ID povolené vlastnosti
		/// </summary>
		/// <param name="propertyCode">Kód vlastnosti</param>
		/// <param name="idUser">ID uživatele</param>
		/// <returns></returns>
		public long AddAllowedProperty(string propertyCode, long idUser) {
			return AddAllowedProperty(DB, propertyCode, ID, idUser, IdPlace);
		}

		/// <summary>
		/// Pridá povolenou vlastnost. Vrací ID povolené vlastnosti
		/// </summary>
		/// <param name="DB">Instance data access knihovny</param>
		/// <param name="propertyCode">Kód vlastnosti</param>
		/// <param name="idObject">ID objektu</param>
		/// <param name="idUser">ID uživatele</param>
		/// <param name="idPlace">ID místa</param>
		/// <returns></returns>
		public static long AddAllowedProperty(DBLib DB, string propertyCode, long idObject, long idUser, long idPlace) {
			long idProperty = baseProperty.GetIdPropertyByCode(DB, propertyCode);
			if (idProperty > 0) {
				// test, zda povolená vlastnost existuje
				string sql = @"SELECT IDALLOWEDPROPERTY FROM ALLOWEDPROPERTY T 
                                WHERE T.IDPROPERTY = @IDPROPERTY AND T.ID0 = @IDOBJECT AND @NOW BETWEEN T.VALIDFROM AND T.VALIDTO";
				ParameterCollection pc = new ParameterCollection(DB);
				pc.AddLong("IDPROPERTY", idProperty);
				pc.AddLong("IDOBJECT", idObject);
				pc.AddDateTime("NOW", DateTime.Now);
				DataTable dt = DB.GetDataTable(sql, pc);
				if (dt.Rows.Count == 0) {
					// nové vlastnosti
					baseAllowedProperty allProp = new baseAllowedProperty(DB, "CZ");
					allProp.Id0 = idObject;
					allProp.IdPlace = idPlace;
					allProp.IdProperty = idProperty;
					allProp.ValidFrom = DateTime.Now;
					allProp.ValidTo = new DateTime(2999, 1, 1);
					return allProp.MinusCheck(allProp.Save(idUser));
				} else {
					return Convert.ToInt64(dt.Rows[0]["IDALLOWEDPROPERTY"].ToString());
				}
			} else {
				throw new Exception(string.Format("Vlastnost s kódem {0} v systému neexistuje, nebo není platná", propertyCode));
			}
		}

		/// <summary>
		/// Ukončí platnost povolené vlastnosti
		/// </summary>
		/// <param name="propertyCode">Kód vlastnosti</param>
		/// <param name="idUser">ID uživatele</param>
		public void EndAllowedProperty(string propertyCode, long idUser) {
			EndAllowedProperty(DB, propertyCode, mID, idUser, mIdPlace);
		}

		/// <summary>
		/// Ukončí platnost povolené vlastnosti
		/// </summary>
		/// <param name="DB">Instance data access knihovny</param>
		/// <param name="propertyCode">Kód vlastnosti</param>
		/// <param name="idObject">ID objektu</param>
		/// <param name="idUser">ID uživatele</param>
		/// <param name="idPlace">ID místa</param>
		public static void EndAllowedProperty(DBLib DB, string propertyCode, long idObject, long idUser, long idPlace) {
			long idProperty = baseProperty.GetIdPropertyByCode(DB, propertyCode);
			if (idProperty > 0) {
				// ukonči platnost povolené vlastnosti
				string sql = @"UPDATE ALLOWEDPROPERTY T SET T.Validto = @VALIDTO
                                WHERE T.IDPROPERTY = @IDPROPERTY AND T.ID0 = @IDOBJECT AND @NOW BETWEEN T.VALIDFROM AND T.VALIDTO";
				ParameterCollection pc = new ParameterCollection(DB);
				pc.AddDateTime("VALIDTO", DateTime.Now.AddSeconds(-1));
				pc.AddLong("IDPROPERTY", idProperty);
				pc.AddLong("IDOBJECT", idObject);
				pc.AddDateTime("NOW", DateTime.Now);
				DB.ExecuteNonQuery(sql, pc);

				baseLog.CreateLog(DB, idObject, "ukončení vlastnosti", idUser, idPlace, "", long.MinValue);
			} else {
				throw new Exception(string.Format("Vlastnost s kódem {0} v systému neexistuje, nebo není platná", propertyCode));
			}
		}
		#endregion

		#region Name objektu

		/// <summary>
		/// Name objektu
		/// </summary>
		/// <returns></returns>
		public string GetObjectName() {
			return GetObjectName(mCodeLanguage);
		}

		/// <summary>
		/// Name objektu
		/// </summary>
		/// <returns></returns>
		public string GetObjectName(string codeLanguage) {
			string sql = @"SELECT GetObjectName(@ID, @LANGUAGE) as NAME FROM DUAL";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddLong("ID", mID);
			pc.AddString("LANGUAGE", codeLanguage);
			DataTable dt = DB.GetDataTable(sql, pc);

			if (dt.Rows.Count == 1) {
				return dt.Rows[0]["NAME"].ToString();
			} else return string.Empty;
		}

		/// <summary>
		/// Získání všech jmen objektu
		/// </summary>
		/// <returns></returns>
		public DataTable GetAllNames() {
			string sql = @"SELECT N.* FROM nam_name N
							 JOIN object_name O on O.idname = N.idname
                            WHERE O.id0 = @IDOBJECT
							  AND @NOW between O.validfrom and O.validto";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddLong("IDOBJECT", ID);
			pc.AddDateTime("NOW", DateTime.Now);

			return DB.GetDataTable(sql, pc);
		}
		#endregion

		#region Práce se STAVEM

		/// <summary>
		/// Stav objektu z platných IDObjectState
		/// </summary>
		/// <returns></returns>
		public string GetObjectStateCode() {
			string sql = @"SELECT GETOBJECTSTATECODE(@ID) as STATECODE FROM DUAL";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddLong("ID", mID);
			DataTable dt = DB.GetDataTable(sql, pc);

			if (dt.Rows.Count == 1) {
				return dt.Rows[0]["STATECODE"].ToString();
			} else return string.Empty;
		}

		/// <summary>
		/// Stav objektu z platných IDObjectState
		/// </summary>
		/// <returns></returns>
		public string GetObjectStateName() {
			return GetObjectStateName(mCodeLanguage);
		}

		/// <summary>
		/// Stav objektu z platných IDObjectState
		/// </summary>
		/// <returns></returns>
		public string GetObjectStateName(string codeLanguage) {
			string sql = @"SELECT GETOBJECTSTATENAME(@ID, @LANGUAGE) as STATENAME FROM DUAL";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddLong("ID", mID);
			pc.AddString("LANGUAGE", codeLanguage);
			DataTable dt = DB.GetDataTable(sql, pc);

			if (dt.Rows.Count == 1) {
				return dt.Rows[0]["STATENAME"].ToString();
			} else return string.Empty;
		}

		#endregion

		#region Metody spravující práci s vlastnostmi
		/// <summary>
		/// Hashtable pro načtené hodnoty
		/// </summary>
		protected Hashtable mValues = new Hashtable();
		/// <summary>
		/// Načti všechny hodnoty
		/// </summary>
		protected void LoadValues() {
			string sql = @"select pv.idpropertyvalue as IDPROPERTYVALUE, 
                                  p.code AS CODE
                           from PROPERTYVALUE pv
						   join PROPERTY p ON p.IDPROPERTY = pv.IDPROPERTY
                           where pv.idproperty = p.idproperty
                                 and @NOW between p.validfrom and p.validto
                                 and @NOW between pv.validfrom and pv.validto
                                 and pv.ID0 = @IDOBJECT";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddLong("IDOBJECT", ID);
			pc.AddDateTime("NOW", DateTime.Now);
			DataTable dt = DB.GetDataTable(sql, pc);

			mValues = new Hashtable();

			basePropertyValue pv;
			foreach (DataRow dr in dt.Rows) {
				pv = new basePropertyValue(DB, CodeLanguage);
				if (pv.Load(Convert.ToInt64(dr["IDPROPERTYVALUE"].ToString()))) {
					mValues.Add(dr["CODE"].ToString(), pv);
				}
			}
		}

		/// <summary>
		/// Nahradí DBNull hodnoty v tabulce výchozími hodnotami dle typu sloupce
		/// </summary>
		/// <param name="dt"></param>
		public void ReplaceDBNulls(DataTable dt) {
			foreach (DataRow row in dt.Rows) {
				for (int i = 0; i < row.ItemArray.Length; i++) {
					if (row.ItemArray[i] == System.DBNull.Value) {
						if (row.Table.Columns[i].DataType.Name == "String") row[i] = "";
						else if (row.Table.Columns[i].DataType.Name == "DateTime") row[i] = System.DateTime.MinValue;
						else if (row.Table.Columns[i].DataType.Name == "Int32") row[i] = System.Int32.MinValue;
						else if (row.Table.Columns[i].DataType.Name == "Int64") row[i] = System.Int64.MinValue;
						else if (row.Table.Columns[i].DataType.Name == "Decimal") row[i] = System.Decimal.MinusOne;
						else if (row.Table.Columns[i].DataType.Name == "Char") row[i] = System.Char.MinValue;
					}
				}
			}
		}

		/// <summary>
		/// Nahradí DBNull hodnoty ve všech tabulkách DataSetu
		/// </summary>
		/// <param name="ds"></param>
		public void ReplaceDBNulls(DataSet ds) {
			foreach (DataTable dt in ds.Tables) ReplaceDBNulls(dt);
		}

		/// <summary>
		/// Z pole čísel vytvoří stringovou proměnnou pro zpracování SQL dotazu pro vstupní hodnoty z pole
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		public static string GetIdListStringOfInt64(long[] ids) {
			if (ids.Length == 0) return string.Empty;

			StringBuilder str = new StringBuilder();

			bool bWasIn = false;
			foreach (long id in ids) {
				bWasIn = true;
				str.Append("'").Append(id).Append("', ");
			}

			if (!bWasIn) return string.Empty;

			str.Remove(str.Length - 2, 2);
			return str.ToString();
		}

		/// <summary>
		/// Získá platné hodnoty vlastností pro pole ID objektů
		/// </summary>
		/// <param name="db"></param>
		/// <param name="IdObject"></param>
		/// <returns></returns>
		public static DataTable GetObjectsPropertyValues(DBLib db, long[] IdObject) {
			string query = @"SELECT t.*, pr.code, pr.datatype
                        FROM Propertyvalue t 
                        JOIN Property pr ON (pr.idproperty = t.idproperty)
                        WHERE SYSDATE BETWEEN t.VALIDFROM AND t.VALIDTO AND  t.ID0 IN (" + (IdObject.Length == 0 ? "NULL" : GetIdListStringOfInt64(IdObject)) + ")";

			DataTable dt = db.GetDataTable(query, null);

			return dt;
		}

		/// <summary>
		/// Získej datatable s hodnotami
		/// </summary>
		/// <returns></returns>
		public DataTable GetPropertyValues() {
			DataTable ret = new DataTable();
			ret.TableName = "PropertyValues";
			ret.Columns.Add(new DataColumn("Code", typeof(string)));
			ret.Columns.Add(new DataColumn("NumberValue", typeof(decimal)));
			ret.Columns.Add(new DataColumn("DateValue", typeof(DateTime)));
			ret.Columns.Add(new DataColumn("StringValue", typeof(string)));
			ret.Columns.Add(new DataColumn("TextValue", typeof(string)));
			ret.Columns.Add(new DataColumn("BlobValue", typeof(byte[])));
			ret.Columns.Add(new DataColumn("IdList", typeof(long)));

			if (mValues != null) {
				IDictionaryEnumerator enumerator = mValues.GetEnumerator();
				while (enumerator.MoveNext()) {
					DataRow dr = ret.NewRow();
					dr["Code"] = enumerator.Key.ToString();
					basePropertyValue pv = enumerator.Value as basePropertyValue;
					if (pv.NumberValue.HasValue)
						dr["NumberValue"] = pv.NumberValue.Value;
					else
						dr["NumberValue"] = System.DBNull.Value;

					if (pv.DateValue.HasValue)
						dr["DateValue"] = pv.DateValue.Value;
					else
						dr["DateValue"] = System.DBNull.Value;

                    if (pv.IdList.HasValue)
                    {
                        dr["IdList"] = pv.IdList.Value;
                    }
                    else
                    {
                        dr["IdList"] = System.DBNull.Value; 
                    }

                    if (pv.BlobValue != null)
						dr["BlobValue"] = pv.BlobValue;
					else
						dr["BlobValue"] = System.DBNull.Value;

					if (pv.StringValue != null)
						dr["StringValue"] = pv.StringValue;
					else
						dr["StringValue"] = string.Empty;

					if (pv.TextValue != null)
						dr["TextValue"] = pv.TextValue;
					else
						dr["TextValue"] = string.Empty;

					ret.Rows.Add(dr);
				}
			}

			return ret;
		}

		#endregion
	}

    #region AllowedProperty
    /// <summary>
    /// Povolená vlastnost
    /// </summary>
    [TableAttribute("ALLOWEDPROPERTY", "IDALLOWEDPROPERTY")]
    public class baseAllowedProperty : baseObject
    {

        #region Atributy a konstruktory

        /// <summary>
        /// Předpis pro sloupec IdProperty - Náhrada objektu Property
        /// </summary>
        private Int64 mIdProperty;
        /// <summary>
        /// Předpis pro sloupec Id0 - Náhrada objektu TypeAbstract
        /// </summary>
        private Int64 mId0;
        /// <summary>
        /// Předpis pro sloupec ValidFrom
        /// </summary>
        private DateTime mValidFrom;
        /// <summary>
        /// Předpis pro sloupec ValidTo
        /// </summary>
        private DateTime mValidTo;

        public baseAllowedProperty(DBLib DB, string codeLanguage) : base(DB, codeLanguage) { }
        public baseAllowedProperty(DBLib DB, string codeLanguage, Int64 iD0) : base(DB, codeLanguage, iD0) { }

        protected override void setMyEntity()
        {
            mEntity = "ALLOWEDPROPERTY";
        }
        #endregion

        #region Evidence metody

        public override bool Load(Int64 iD)
        {
            return base.Load(iD);
        }

        public override Int64 Save(bool saveAlways, Int64 iDUser)
        {
            if (!mIsChanged && !saveAlways)
            {
                return 0;
            }
            else
            {
                bool activeTransaction = DB.BeginTransaction();
                try
                {
                    mID = base.Save(saveAlways, iDUser); // vlastni ulozeni objektu na DB.
                    if (activeTransaction)
                    {
                        DB.CommitTransaction();
                    }
                    mIsChanged = false;
                    SetLog("Uložení AllProperty", iDUser, "", ID);
                    return ID;
                }
                catch (Exception err)
                {
                    try
                    {
                        if (activeTransaction) DB.RollbackTransaction();
                    }
                    catch
                    { }
                    mLastError = err;
                    return -1001;
                }
            }
        }
        #endregion

        #region propertyColumn

        [ColumnAttribute()]
        public Int64 IdProperty
        {
            get
            {
                return mIdProperty;
            }
            set
            {
                mIsChanged |= (value != mIdProperty);
                mIdProperty = value;
            }
        }

        [ColumnAttribute()]
        public Int64 Id0
        {
            get
            {
                return mId0;
            }
            set
            {
                mIsChanged |= (value != mId0);
                mId0 = value;
            }
        }

        [ColumnAttribute()]
        public DateTime ValidFrom
        {
            get
            {
                return mValidFrom;
            }
            set
            {
                mIsChanged |= (value != mValidFrom);
                mValidFrom = value;
            }
        }

        [ColumnAttribute()]
        public DateTime ValidTo
        {
            get
            {
                return mValidTo;
            }
            set
            {
                mIsChanged |= (value != mValidTo);
                mValidTo = value;
            }
        }

        #endregion
    }
    #endregion

}
