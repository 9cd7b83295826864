// Plain stand-in for the Facebook SDK: records what it was asked in FB.Calls and answers at once, with nothing sent
// anywhere. Init succeeds; log-in is cancelled, so nobody is ever logged in; shares and app requests come back cancelled,
// unless a test's own call, setting FB.TestSendsNextDialog, makes the next one come back sent; it is reset when used.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET
	}

	public sealed class FB
	{
		public static readonly List<string> Calls = new List<string>();

		// Set by a test to make the next share or app request come back sent; nothing else sets it.
		public static bool TestSendsNextDialog;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return false; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Calls.Add("Init");
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
			Calls.Add("ActivateApp");
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			Calls.Add("GetAppLink");
			callback?.Invoke(new Result { Url = "" });
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Calls.Add("LogInWithReadPermissions");
			UnityEngine.Debug.Log("[FB] log-in: cancelled");
			callback?.Invoke(new Result { Cancelled = true });
		}

		public static void LogOut()
		{
			Calls.Add("LogOut");
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Calls.Add("API " + method + " " + query);
			callback?.Invoke(new Result { Error = "Not logged in" });
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Calls.Add("ShareLink " + contentURL);
			callback?.Invoke(new Result { Cancelled = !Sent() });
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Calls.Add("AppRequest " + message);
			callback?.Invoke(new Result { Cancelled = !Sent() });
		}

		static bool Sent()
		{
			bool sent = TestSendsNextDialog;
			TestSendsNextDialog = false;
			UnityEngine.Debug.Log("[FB] " + Calls[Calls.Count - 1] + (sent ? ": sent" : ": cancelled"));
			return sent;
		}

		class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppLinkResult
		{
			public bool Cancelled { get; set; }
			public string Error { get; set; }
			public string PostId { get; set; }
			public string Url { get; set; }
		}
	}

	public interface IResult
	{
		bool Cancelled { get; }
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
	}
}
