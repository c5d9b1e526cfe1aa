/*
 * Holds global game switches as one asset: a resource version number, flags that turn off
 * purchases, episodes and Twitter, and unlock conditions for three characters.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/CoreMaster", fileName = "CoreMasterSetting")]
public class cCoreMasterSetting : ScriptableObject {

	[Header("リソース")]
	public int ResourceVersion;

	[Header("ゲーム挙動")]
	public bool IAPDisabled;
	public bool EpisodeDisabled;
	public bool TwitterDisabled;

    [Header("ゲーム設定")]
    public CharUnlockCondition SeraUnlockCondition = new CharUnlockCondition();
    public CharUnlockCondition OusakaUnlockCondition = new CharUnlockCondition();
    public CharUnlockCondition SonozakiUnlockCondition = new CharUnlockCondition();
	
	[Serializable]
	public class CharUnlockCondition
	{
        /// <summary>
        /// Both unlock values start at zero in a new asset.
        /// </summary>
        public int usedLov;
        public int timeHour;
	}
}
