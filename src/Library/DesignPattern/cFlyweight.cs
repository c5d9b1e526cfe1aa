using System.Collections.Generic;
using UnityEngine;

namespace Library.DesignPattern
{
	/// <summary>
	/// A singleton that shares one object per key: GetValue hands out the registered object and
	/// counts the reference, Release counts it down and deletes the object at zero (or at once
	/// when forced). Subclasses say how an object is made, deleted and compared.
	/// </summary>
	public abstract class cFlyweight<TObj, TKey, TSelf> : cSingleton<TSelf>
		where TSelf : cMonoBehaviourEx
	{
		/// <summary>
		/// A shared object and the number of references handed out.
		/// </summary>
		protected class Info
		{
			public TObj Object;
			public int Count;
		}

		protected Dictionary<TKey, Info> mInfos = new Dictionary<TKey, Info>();

		protected abstract TObj Creator(TKey rtti);
		protected abstract void Deletor(ref TObj obj);
		protected abstract bool Checker(ref TObj obj1, ref TObj obj2);
		protected abstract bool EqualKey(TKey rtti1, TKey rtti2);

		/// <summary>
		/// Makes a new object for the key without registering it.
		/// </summary>
		protected TObj CreateValue(TKey rtti)
		{
			return Creator(rtti);
		}

		/// <summary>
		/// Registers the object under the key with one reference, replacing an earlier entry.
		/// </summary>
		protected void RegisterValue(ref TObj obj, TKey rtti)
		{
			mInfos[rtti] = new Info { Object = obj, Count = 1 };
		}

		/// <summary>
		/// The object registered under the key with one more reference, or a new one made and
		/// registered.
		/// </summary>
		public TObj GetValue(TKey rtti)
		{
			foreach (var pair in mInfos)
			{
				if (!EqualKey(pair.Key, rtti)) continue;
				pair.Value.Count++;
				return pair.Value.Object;
			}
			TObj obj = CreateValue(rtti);
			if (!IsNull(obj)) RegisterValue(ref obj, rtti);
			return obj;
		}

		public bool IsContains(TKey rtti)
		{
			foreach (var key in mInfos.Keys)
				if (EqualKey(key, rtti)) return true;
			return false;
		}

		public bool IsContains(ref TObj obj)
		{
			return Find(ref obj) != null;
		}

		/// <summary>
		/// Counts one reference down; at zero, or when forced, the object is deleted and its entry
		/// removed. A null (or destroyed) object matches an entry whose object is gone.
		/// </summary>
		protected void Release(ref TObj obj, bool force)
		{
			Info info = Find(ref obj);
			if (info == null) return;
			info.Count--;
			if (!force && 0 < info.Count) return;
			foreach (var pair in mInfos)
			{
				if (pair.Value != info) continue;
				mInfos.Remove(pair.Key);
				break;
			}
			Deletor(ref info.Object);
			obj = default(TObj);
		}

		public virtual void Dispose(ref TObj obj)
		{
			Release(ref obj, false);
		}

		public virtual void ForceDispose(ref TObj obj)
		{
			Release(ref obj, true);
		}

		/// <summary>
		/// Deletes every registered object.
		/// </summary>
		public virtual void DisposeAll()
		{
			foreach (var info in new List<Info>(mInfos.Values))
				Deletor(ref info.Object);
			mInfos.Clear();
		}

		Info Find(ref TObj obj)
		{
			foreach (var info in mInfos.Values)
			{
				if (IsNull(info.Object) || IsNull(obj))
				{
					if (IsNull(info.Object) && IsNull(obj)) return info;
					continue;
				}
				if (Checker(ref info.Object, ref obj)) return info;
			}
			return null;
		}

		static bool IsNull(TObj obj)
		{
			var unity = obj as Object;
			return obj == null || (unity is Object && unity == null);
		}
	}
}
