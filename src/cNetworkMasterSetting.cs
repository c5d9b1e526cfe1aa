/*
 * Stores a list of server entries, each tying an environment to a URL and a client type. The asset
 * is loaded from Resources the first time Instance is read and is cached in a static field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/NetworkMaster", fileName = "NetworkMasterSetting")]
public class cNetworkMasterSetting : ScriptableObject {

	static cNetworkMasterSetting _instance;

	public List<Item> Items = new List<Item>();


	public static cNetworkMasterSetting Instance {
		get {
			if (_instance == null) {
				_instance = Resources.Load<cNetworkMasterSetting> ("Settings/NetworkMasterSetting");
			}
			return _instance;
		}
	}
	[Serializable]
	public class Item
	{
		public Environment env;
		public string url;
		public ClientType client;
		public override string ToString ()
		{
			// Joins env, url and client, for example "Staging: {url} # staging".
			return String.Format ("{0}: {1} # {2}", env.ToString(), url, client.ToString());
		}
	}

	[Serializable]
	public enum Environment
	{
		Localhost,
		Development,
		Staging,
		Production,
	}

	[Serializable]
	public enum ClientType
	{
		development,
		staging,
		production,
	}

}
