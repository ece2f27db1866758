using System;
using System.Collections.Generic;

namespace cz.belletix.db
{
	/// <summary>
	/// Parametry SQL příkazu. Jména se zadávají bez @, SQL na ně odkazuje jako @JMENO.
	/// </summary>
	public class ParameterCollection
	{
		private List<KeyValuePair<string, object>> mParameters = new List<KeyValuePair<string, object>>();

		public ParameterCollection(DBLib DB)
		{
		}

		public void AddString(string name, string value)
		{
			Add(name, value);
		}

		public void AddLong(string name, long value)
		{
			Add(name, value);
		}

		public void AddInt(string name, int value)
		{
			Add(name, value);
		}

		public void AddDateTime(string name, DateTime value)
		{
			Add(name, value);
		}

		/// <summary>
		/// Parametr libovolného typu; null se zapíše jako NULL
		/// </summary>
		internal void Add(string name, object value)
		{
			mParameters.Add(new KeyValuePair<string, object>(name, value));
		}

		internal List<KeyValuePair<string, object>> Parameters
		{
			get { return mParameters; }
		}
	}
}
