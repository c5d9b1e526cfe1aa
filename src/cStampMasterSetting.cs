/*
 * Asset created through the ScriptableObject/StampMaster menu that holds the stamp list. Entries
 * are serialized from private fields edited in the asset and read through getters, with a stamp id
 * of -1 and empty strings until set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/StampMaster", fileName = "StampMasterSetting")]
public class cStampMasterSetting : ScriptableObject
{
    [SerializeField]
    private List<StampMaster> data = new List<StampMaster>();
    /// <summary>
    /// Data returns the live list, so callers that change it change the loaded asset.
    /// </summary>
    public List<StampMaster> Data { get { return this.data; } }

    [Serializable]
    public class StampMaster
    {
        [SerializeField]
        private int stampId = -1;
        public int StampId { get { return this.stampId; } }

        [SerializeField]
        private string name = string.Empty;
        public string Name { get { return this.name; } }

        [SerializeField]
        private string filePath = string.Empty;
        public string FilePath { get { return this.filePath; } }

        [SerializeField]
        private string filePathOfChar = string.Empty;
        public string FilePathOfChar { get { return this.filePathOfChar; } }

        [SerializeField]
        private bool playerDisabled;
        public bool PlayerDisabled { get { return this.playerDisabled; } }
    }
}
