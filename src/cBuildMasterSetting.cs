/*
 * Holds build-wide settings: the network environment for the editor and for Android, a build date,
 * an Android debug string and a debug level. The asset is loaded from Resources the first time
 * Instance is read.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/BuildMaster", fileName = "BuildMasterSetting")]
public class cBuildMasterSetting : ScriptableObject {
	[Header("Editor")]
	public cNetworkMasterSetting.Environment EditorNetworkEnv;

	[Header("Build")]
	public string BuildDate;
	
	[Header("Android")]
	public string AndroidDebug;
	public cNetworkMasterSetting.Environment AndroidNetworkEnv;

	[Header("Debug")]
	public int DebugLevel;

	static cBuildMasterSetting _instance;

	public static cBuildMasterSetting Instance {
		get {
			// The result is cached, so Resources.Load runs again only while no asset has been
			// found.
			if (_instance == null) {
				_instance = Resources.Load<cBuildMasterSetting> ("Settings/BuildMasterSetting");
			}
			return _instance;
		}
	}
}
