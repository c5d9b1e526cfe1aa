/*
 * Holds an editor-authored list of string key/value pairs in a ScriptableObject asset. GetValue
 * returns the value of the first entry whose key equals the given one, or null when the list is
 * null or no key matches.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// シーン設定ファイル
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObject/SceneSetting", fileName = "SceneSetting")]
[AddComponentMenu("Script/Setting/SceneSetting")]
public class cSceneSetting : ScriptableObject
{
	[SerializeField] private List<cDefine> m_Define;
	
	[System.Serializable]
	private sealed class cDefine
	{
		[SerializeField] private string m_Key;
		[SerializeField] private string m_Value;
		
		public string Key		{ get { return m_Key; } }
		public string Value		{ get { return m_Value; } }
	}
	
	public string GetValue(string key)
	{
		if(m_Define == null)
		{
			return null;
		}
		
		foreach(var def in m_Define)
		{
			if(def.Key == key)
			{
				return def.Value;
			}
		}
		return null;
	}
}
