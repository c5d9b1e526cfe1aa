/*
 * Defines an editor-created asset that holds a list of background entries. Each entry pairs a name
 * with a resource path string. The list is returned by reference, so callers can change its
 * contents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/BackgroundMaster", fileName = "BackgroundMasterSetting")]
public class cBackgroundMasterSetting : ScriptableObject {

	[SerializeField]
	private List<BackgroundMaster> data = new List<BackgroundMaster>();
	public List<BackgroundMaster> Data { get { return this.data; } }

	[Serializable]
	public class BackgroundMaster
	{
		[SerializeField]
		private string name = string.Empty;
		public string Name { get { return this.name; } }

		[SerializeField]
		private string resourcePath = string.Empty;
		public string ResourcePath { get { return this.resourcePath; } }
	}
}
