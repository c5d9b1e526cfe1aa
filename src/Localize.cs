/*
 * Looks up localized text by key, optionally filling it in with string.Format arguments.
 */
using UnityEngine;


public static class Localize
{
	public static string S(string key)
	{
		return cSystem.LocalizeMgr.Localize(key);
	}

	public static string S(string key, params object[] args)
	{
		return string.Format(cSystem.LocalizeMgr.Localize(key), args);
	}
}
