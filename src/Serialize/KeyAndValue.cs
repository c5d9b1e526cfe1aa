/*
 * Serializable key-value pair; TableBase stores lists of these.
 */
namespace Serialize
{
    [System.Serializable]
    public class KeyAndValue<TKey, TValue>
    {
        public TKey Key;

        public TValue Value;
    }
}
