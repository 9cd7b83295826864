// Plain stand-in for the Google Play expansion-file downloader: records what it was asked in Calls. This is a Windows
// player, which has no expansion storage, so there is no expansion path and no expansion file.
using System;
using System.Collections.Generic;

public static class GooglePlayDownloader
{
	public static readonly List<string> Calls = new List<string>();

	public static string GetExpansionFilePath()
	{
		Calls.Add("GetExpansionFilePath");
		return null;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		Calls.Add("GetMainOBBPath " + expansionFilePath);
		return null;
	}

	public static void FetchOBB()
	{
		Calls.Add("FetchOBB");
		UnityEngine.Debug.Log("[GooglePlayDownloader] FetchOBB");
	}
}
