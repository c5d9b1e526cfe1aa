/*
 * A balance record with free, payed and used counts, all exchanged as integers under matching
 * keys.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public class Lov : APIObject
	{
		public const string Name = "lov";

		/// <summary>
		/// The sum of free and payed, not reduced by used; it is computed on each read and is never
		/// packed. Free 3 and payed 2 give 5.
		/// </summary>
		public int total
		{
			get
			{
				return free + payed;
			}
		}

		public int free;

		public int payed;

		public int used;

		public string GetName()
		{
			return "lov";
		}

		public Dictionary<string, object> PackValue()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("free", free);
			dictionary.Add("payed", payed);
			dictionary.Add("used", used);
			return dictionary;
		}

		public void UnpackValue(Dictionary<string, object> dict)
		{
			free = U.UnpackInt(dict, "free");
			payed = U.UnpackInt(dict, "payed");
			used = U.UnpackInt(dict, "used");
		}
	}
}
