// Plain stand-in for the Heyzap ads SDK: records what an incentivized ad was asked in Calls; no ad is ever available.
using System;
using System.Collections.Generic;

namespace Heyzap
{
	public class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		public static void Start(string publisherId, int options)
		{
		}
	}

	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		public static readonly List<string> Calls = new List<string>();

		public static void Fetch()
		{
			Calls.Add("Fetch");
		}

		public static bool IsAvailable()
		{
			Calls.Add("IsAvailable");
			UnityEngine.Debug.Log("[HeyzapAds] no ad is available");
			return false;
		}

		public static void SetDisplayListener(AdDisplayListener listener)
		{
			Calls.Add("SetDisplayListener");
		}

		public static void Show()
		{
			Calls.Add("Show");
		}
	}
}
