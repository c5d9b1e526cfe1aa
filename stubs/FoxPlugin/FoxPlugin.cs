// Stand-in for the F.O.X SDK's FoxPlugin (written fresh from the SDK's documented behaviour): no ad measurement service is called; conversions and LTV events are logged only.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FoxPlugin
{
	// Parameters added since the last LTV event; they go out with the next one.
	static readonly List<KeyValuePair<string, string>> s_Parameters = new List<KeyValuePair<string, string>>();

	// The install conversion, with the URL to open after it ("default": none).
	public static void sendConversion(string url) { Record("conversion " + url); }

	// An LTV point reached, with the parameters added before it.
	public static void sendLtv(int ltvId)
	{
		string query = string.Join("&", s_Parameters.Select(p => p.Key + "=" + p.Value));
		s_Parameters.Clear();
		Record("ltv " + ltvId + (query.Length > 0 ? " " + query : ""));
	}

	public static void addParameter(string name, string value)
	{
		s_Parameters.Add(new KeyValuePair<string, string>(name, value));
	}

	// An event as it would have been sent, e.g. "conversion default" or "ltv 8530 _sku=a&_price=120".
	static void Record(string hit)
	{
		Debug.Log("[FoxPlugin stand-in] " + hit + " (not sent)");
	}
}
