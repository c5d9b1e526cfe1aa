/*
 * Defines an editor-created asset listing episode records. Each record names a title, a script
 * path, the character it belongs to, the message window type from cADVController, and a variable
 * name paired with an integer value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/EpisodeMaster", fileName = "EpisodeMasterSetting")]
public class cEpisodeMasterSetting : ScriptableObject {

	[SerializeField]
	private List<EpisodeMaster> data = new List<EpisodeMaster>();
	public List<EpisodeMaster> Data { get { return this.data; } }

	[Serializable]
	public class EpisodeMaster
	{
		/// <summary>
		/// Unlike the other master lists, these string fields have no initializer to string.Empty.
		/// </summary>
		[SerializeField]
		private string title;
		public string Title { get { return this.title; } }

		[SerializeField]
		private string scriptPath;
		public string ScriptPath { get { return this.scriptPath; } }

		[SerializeField]
		private int charId;
		public int CharId { get { return this.charId; } }

		[SerializeField]
		private cADVController.MessageWindowType messageType;
		public cADVController.MessageWindowType MessageType { get { return this.messageType; } }

		[SerializeField]
		private string openVarName;
		public string OpenVarName { get { return this.openVarName; } }

		[SerializeField]
		private int openVarValue;
		public int OpenVarValue { get { return this.openVarValue; } }
	}
}
