/*
 * Stores a string array in a ScriptableObject asset; IsContains tests membership by string
 * equality and returns false when the array is null or empty.
 */
using UnityEngine;

/// <summary>
/// 文字配列
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObject/StringList", fileName = "StringListSetting")]
public class cStringListSetting : ScriptableObject
{
	[SerializeField] private string[] m_Data;

	public string[] Data { get { return m_Data; } }
	
	public bool IsContains(string str)
	{
		if(m_Data == null || m_Data.Length <= 0)
		{
			return false;
		}

		for(int i = 0; i < m_Data.Length; ++i)
		{
			if(m_Data[i] == str)
			{
				return true;
			}
		}
		return false;
	}
}
