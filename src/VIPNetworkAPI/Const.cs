/*
 * Holds the shared fallback date, zero ticks, used for missing or unreadable dates.
 */
using System;

namespace VIPNetworkAPI
{
	public static class Const
	{
		public static readonly DateTime DefaultTime = new DateTime(0L);
	}
}
