/*
 * Holds a Unity-serialized list of key-value pairs and a dictionary built lazily from it on first
 * access. Reads and SetValue work on the dictionary. Apply must be called to rebuild the list,
 * which is what gets serialized.
 */
using System.Linq;

namespace Serialize
{
    [System.Serializable]
    public class TableBase<TKey, TValue, TPair> where TPair : KeyAndValue<TKey, TValue>, new()
    {
        /// <summary>
        /// The serialized form; it only reflects dictionary edits after Apply.
        /// </summary>
        [UnityEngine.SerializeField]
        protected System.Collections.Generic.List<TPair> list;

        protected System.Collections.Generic.Dictionary<TKey, TValue> table;

        public TableBase()
        {
            this.list = new System.Collections.Generic.List<TPair>();
        }

        /// <summary>
        /// Builds the dictionary from the list on first call and caches it; later list changes are
        /// not picked up.
        /// </summary>
        public System.Collections.Generic.Dictionary<TKey, TValue> GetTable()
        {
            if (this.table == null)
            {
                this.table = TableBase<TKey, TValue, TPair>.ConvertListToDictionary(this.list);
            }
            return this.table;
        }

        public TValue GetValue(TKey key)
        {
            if (GetTable().Keys.Contains(key))
                return GetTable()[key];

            return default(TValue);
        }

        /// <summary>
        /// Calling GetTable first ensures the dictionary exists before it is written to. A new key
        /// is added and an existing key is overwritten.
        /// </summary>
        public void SetValue(TKey key, TValue value)
        {
            if (GetTable().Keys.Contains(key))
                this.table[key] = value;
            else
                this.table.Add(key, value);
        }

        /// <summary>
        /// Clears both views at once, so they stay consistent.
        /// </summary>
        public void Reset()
        {
            this.table = new System.Collections.Generic.Dictionary<TKey, TValue>();
            this.list = new System.Collections.Generic.List<TPair>();
        }

        /// <summary>
        /// Does nothing if the dictionary was never built, leaving the list as it is.
        /// </summary>
        public void Apply()
        {
            if (this.table == null)
                return;
            this.list = TableBase<TKey, TValue, TPair>.ConvertDictionaryToList(this.table);
        }

        private static System.Collections.Generic.Dictionary<TKey, TValue> ConvertListToDictionary(System.Collections.Generic.List<TPair> list)
        {
            System.Collections.Generic.Dictionary<TKey, TValue> dictionary = new System.Collections.Generic.Dictionary<TKey, TValue>();
            foreach (TPair current in list)
            {
                // Dictionary.Add throws on a duplicate key, so the list must hold unique keys.
                dictionary.Add(current.Key, current.Value);
            }
            return dictionary;
        }

        private static System.Collections.Generic.List<TPair> ConvertDictionaryToList(System.Collections.Generic.Dictionary<TKey, TValue> table)
        {
            System.Collections.Generic.List<TPair> list = new System.Collections.Generic.List<TPair>();
            if (null != table)
            {
                foreach (System.Collections.Generic.KeyValuePair<TKey, TValue> current in table)
                {
                    TPair item = (TPair)((object)System.Activator.CreateInstance(typeof(TPair)));
                    item.Key = current.Key;
                    item.Value = current.Value;
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
