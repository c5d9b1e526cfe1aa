/*
 * Stores, in a ScriptableObject asset, a list of entries that each pair a string key with a string
 * array, and answers whether a key exists or whether a value is listed under a key.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 文字配列
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObject/StringKeyList", fileName = "StringKeyListSetting")]
public class cStringKeyListSetting : ScriptableObject
{
	[System.Serializable]
	public class cInfo
	{
		[SerializeField] private string m_Key = string.Empty;
		[SerializeField] private string[] m_Value;

		public string Key { get { return m_Key; } }
		public string[] Value { get { return m_Value; } }

		public bool IsContain(string value)
		{
			for(int i = 0; i < m_Value.Length; ++i)
			{
				if(m_Value[i].Equals(value))
				{
					return true;
				}
			}
			return false;
		}
	}

	[SerializeField] private List<cInfo> m_Data = new List<cInfo>();

	/// <summary>
	/// An index outside 0 to KeyCount - 1 returns null instead of throwing.
	/// </summary>
	public cInfo this[int index]	{ get { return index >= 0 && index < m_Data.Count ? m_Data[index] : null; } }
	public int KeyCount				{ get { return m_Data.Count; } }

	public bool IsContain(string key, string value)
	{
		foreach(var data in m_Data)
		{
			if(!data.Key.Equals(key))
			{
				continue;
			}

			// Only the first entry with a matching key is checked; its answer is returned even if
			// a later entry with the same key holds the value.
			return data.IsContain(value);
		}
		return false;
	}
	
	public bool IsContainKey(string key)
	{
		foreach(var data in m_Data)
		{
			if(!data.Key.Equals(key))
			{
				continue;
			}
			
			return true;
		}
		return false;
	}
}
