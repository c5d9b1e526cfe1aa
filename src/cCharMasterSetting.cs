/*
 * Defines an editor-created asset listing one record per character. Each record holds two numeric
 * ids, a display name, icon and profile prefab paths, a back and a front color, and a Twitter
 * handle string. Fields are read through get-only properties, so only the list itself can be
 * changed by callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/CharMaster", fileName = "CharMasterSetting")]
public class cCharMasterSetting : ScriptableObject {

	[SerializeField]
	private List<CharMaster> data = new List<CharMaster>();
	public List<CharMaster> Data { get { return this.data; } }

	[Serializable]
	public class CharMaster
	{
		[SerializeField]
		private int charId = -1;
		public int CharId { get { return this.charId; } }

		[SerializeField]
		private int charMemberId = -1;
		public int CharMemberId { get { return this.charMemberId; } }

		[SerializeField]
		private string name = string.Empty;
		public string Name { get { return this.name; } }

		[SerializeField]
		private string homeIconPath = string.Empty;
		public string HomeIconPath { get { return this.homeIconPath; } }

		[SerializeField]
		private string talkIconPath = string.Empty;
		public string TalkIconPath { get { return this.talkIconPath; } }

		/// <summary>
		/// Neither color has an initializer, so a new entry starts with every component at zero.
		/// cSceneTalk uses FrontColor for its title bar and BackColor for its background image.
		/// </summary>
		[SerializeField]
		private Color backColor;
		public Color BackColor { get { return this.backColor; } }

		[SerializeField]
		private Color frontColor;
		public Color FrontColor { get { return this.frontColor; } }

		[SerializeField]
		private string profilePrefabPath = string.Empty;
		public string ProfilePrefabPath { get { return this.profilePrefabPath; } }

		[SerializeField]
		private string twitter = string.Empty;
		public string Twitter { get { return this.twitter; } }
	}
}
