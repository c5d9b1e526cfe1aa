/*
 * Reads typed values out of loosely typed dictionaries for the message classes. Every Unpack
 * method passes through FetchValue for one value or FetchValues for a list. Each looks up the
 * entry by key, casts it to the expected raw type and runs a converter. A missing key, a null or
 * wrong-typed entry, or a converter that throws yields a default instead of an exception; only the
 * throws are logged through Log.Error. Nested objects are built by creating a new T and letting it
 * unpack its own dictionary.
 */
using System;
using System.Collections.Generic;

namespace VIPNetworkAPI
{
	public static class U
	{
		public static int UnpackInt(Dictionary<string, object> dict, string key)
		{
			return FetchValue(dict, key, Convert.ToInt32, 0);
		}

		public static long UnpackLong(Dictionary<string, object> dict, string key)
		{
			return FetchValue(dict, key, Convert.ToInt64, 0L);
		}

		public static float UnpackFloat(Dictionary<string, object> dict, string key)
		{
			return FetchValue(dict, key, Convert.ToSingle, 0f);
		}

		public static string UnpackString(Dictionary<string, object> dict, string key)
		{
			return FetchValue(dict, key, Convert.ToString, string.Empty);
		}

		public static bool UnpackBool(Dictionary<string, object> dict, string key)
		{
			return FetchValue(dict, key, Convert.ToBoolean, false);
		}

		public static DateTime UnpackDateTime(Dictionary<string, object> dict, string key)
		{
			// The value is turned into text and parsed by VIPNetworkHelper.ToDateTime;
			// Const.DefaultTime is supplied only when a default is needed.
			return FetchValue(dict, key, (object obj) => VIPNetworkHelper.ToDateTime(Convert.ToString(obj)), delegate
			{
				return Const.DefaultTime;
			});
		}

		public static T UnpackObject<T>(Dictionary<string, object> dict, string key) where T : APIObject, new()
		{
			// The entry must be a Dictionary<string, object>; anything else yields a fresh default
			// T rather than null.
			return FetchValue<T, Dictionary<string, object>>(dict, key, Unpack<T>, GetDefaultAPIObject<T>);
		}

		public static List<int> UnpackIntArray(Dictionary<string, object> dict, string key)
		{
			return FetchValues(dict, key, Convert.ToInt32);
		}

		public static List<long> UnpackLongArray(Dictionary<string, object> dict, string key)
		{
			return FetchValues(dict, key, Convert.ToInt64);
		}

		public static List<string> UnpackStringArray(Dictionary<string, object> dict, string key)
		{
			return FetchValues(dict, key, Convert.ToString);
		}

		public static List<T> UnpackObjectArray<T>(Dictionary<string, object> dict, string key) where T : APIObject, new()
		{
			return FetchValues<T, Dictionary<string, object>>(dict, key, Unpack<T>);
		}

		/// <summary>
		/// The default comes from a function, so it is built only when needed, as when UnpackObject
		/// makes a new T.
		/// </summary>
		public static T FetchValue<T, U>(Dictionary<string, object> dict, string key, Func<U, T> convert, Func<T> defval) where U : class
		{
			if (!dict.ContainsKey(key))
			{
				return defval();
			}
			// A wrong type gives null here and falls through to the default without logging.
			U val = dict[key] as U;
			if (val != null)
			{
				try
				{
					return convert(val);
				}
				catch (Exception e)
				{
					Log.Error(e);
					return defval();
				}
			}
			return defval();
		}

		/// <summary>
		/// Wraps a fixed default in a function. U is object here, so boxed numbers and strings all
		/// pass the cast.
		/// </summary>
		public static T FetchValue<T>(Dictionary<string, object> dict, string key, Func<object, T> convert, T defval)
		{
			return FetchValue(dict, key, convert, () => defval);
		}

		public static List<T> FetchValues<T, U>(Dictionary<string, object> dict, string key, Func<U, T> convert) where U : class
		{
			List<T> list = new List<T>();
			if (!dict.ContainsKey(key))
			{
				return list;
			}
			// Only a List<object> is read; any other collection type yields the empty list.
			List<object> list2 = dict[key] as List<object>;
			if (list2 != null)
			{
				foreach (object item2 in list2)
				{
					// Errors are caught per element, so one bad element is logged and skipped. For
					// example, [1, "x", 3] read with Convert.ToInt32 gives [1, 3]; null or
					// wrong-typed elements are skipped silently.
					try
					{
						U val = item2 as U;
						if (val != null)
						{
							T item = convert(val);
							list.Add(item);
						}
					}
					catch (Exception e)
					{
						Log.Error(e);
					}
				}
			}
			return list;
		}

		public static List<T> FetchValues<T>(Dictionary<string, object> dict, string key, Func<object, T> convert)
		{
			return FetchValues<T, object>(dict, key, convert);
		}

		/// <summary>
		/// Fills a fresh instance, so fields absent from ps keep the values T's constructor gives
		/// them.
		/// </summary>
		private static T Unpack<T>(Dictionary<string, object> ps) where T : APIObject, new()
		{
			T val = GetDefaultAPIObject<T>();
			val.UnpackValue(ps);
			return val;
		}

		private static T GetDefaultAPIObject<T>() where T : APIObject, new()
		{
			return new T();
		}
	}
}
