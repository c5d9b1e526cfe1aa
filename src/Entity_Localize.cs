using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The localised texts (Resources Settings/Localize): one row per key, in Japanese and English.
/// </summary>
public class Entity_Localize : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[System.Serializable]
	public class Param
	{
		public string property;
		public string jp;
		public string us;
	}
}
