// Stands in for the Facebook SDK for Unity (Facebook.Unity): init, login of a stand-in user, logout and feed sharing all succeed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IShareResult : IResult { }

	class StandInResult : ILoginResult, IShareResult
	{
		public string Error { get { return null; } }
		public bool Cancelled { get { return false; } }
		public string RawResult { get; private set; }

		public StandInResult(string raw) { RawResult = raw; }
	}

	public static class FB
	{
		const string UserId = "100000000000001";
		const string Token = "STANDIN-ACCESS-TOKEN";
		static int _posts;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		/// <summary>
		/// Does nothing here, whereas the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp() { }

		/// <summary>
		/// Always succeeds with no dialog and grants whatever permissions were asked, unlike the
		/// SDK, where the user can cancel or login can fail.
		/// </summary>
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string perms = permissions == null ? "" : string.Join(",", permissions);
			FacebookStandInPlugin.Later(() => {
				IsLoggedIn = true;
				if (callback != null)
					callback(new StandInResult("{\"user_id\":\"" + UserId + "\",\"access_token\":\"" + Token + "\",\"granted_permissions\":\"" + perms + "\",\"callback_id\":\"1\"}"));
			});
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
		}

		/// <summary>
		/// Ignores every link argument and never shows a dialog or fails.
		/// </summary>
		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			string postId = UserId + "_" + (++_posts);
			FacebookStandInPlugin.Later(() => {
				if (callback != null)
					callback(new StandInResult("{\"id\":\"" + postId + "\",\"post_id\":\"" + postId + "\",\"callback_id\":\"2\"}"));
			});
		}
	}

	// The SDK's "UnityFacebookSDKPlugin" object: answers come back on a later frame, as from the native dialogs.
	public class FacebookStandInPlugin : MonoBehaviour
	{
		static FacebookStandInPlugin _instance;
		readonly Queue<Action> _pending = new Queue<Action>();

		internal static void Later(Action action)
		{
			if (_instance == null) {
				GameObject go = new GameObject("UnityFacebookSDKPlugin");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<FacebookStandInPlugin>();
			}
			_instance._pending.Enqueue(action);
		}

		void Update()
		{
			while (_pending.Count > 0)
				_pending.Dequeue()();
		}
	}
}
