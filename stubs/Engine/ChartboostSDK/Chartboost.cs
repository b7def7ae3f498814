// Stands in for the Chartboost Unity SDK (ChartboostSDK): interstitials cache and show at once, and close at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string _name;

		CBLocation(string name) { _name = name; }

		public override string ToString() { return _name; }
	}

	public enum CBImpressionError
	{
		Internal, InternetUnavailable, TooManyConnections, WrongOrientation, FirstSessionInterstitialsDisabled,
		NetworkFailure, NoAdFound, SessionNotStarted, ImpressionAlreadyVisible, UserCancellation, InvalidLocation
	}

	// Like the real SDK, a hidden "Chartboost" object delivers the events on a later frame.
	public class Chartboost : MonoBehaviour
	{
		public static event Action<bool> didInitialize;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;

		static Chartboost _instance;
		static readonly HashSet<CBLocation> _cached = new HashSet<CBLocation>();
		readonly Queue<Action> _pending = new Queue<Action>();

		/// <summary>
		/// Always true here, unlike the SDK, which reports its real state, and this stub never
		/// raises didInitialize.
		/// </summary>
		public static bool isInitialized() { return true; }

		public static void setShouldPauseClickForConfirmation(bool shouldPause) { }

		public static void setAutoCacheAds(bool autoCacheAds) { }

		public static void cacheInterstitial(CBLocation location)
		{
			Later(() => Cache(location));
		}

		public static void showInterstitial(CBLocation location)
		{
			// Shows, closes and dismisses at once in one queued step and never fails to load,
			// unlike the SDK, where closing waits for the user.
			Later(() => {
				if (!_cached.Contains(location))
					Cache(location);
				if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location))
					return;
				_cached.Remove(location);
				if (didDisplayInterstitial != null) didDisplayInterstitial(location);
				if (didCloseInterstitial != null) didCloseInterstitial(location);
				if (didDismissInterstitial != null) didDismissInterstitial(location);
			});
		}

		static void Cache(CBLocation location)
		{
			_cached.Add(location);
			if (didCacheInterstitial != null) didCacheInterstitial(location);
		}

		static void Later(Action action)
		{
			if (_instance == null) {
				GameObject go = new GameObject("Chartboost");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<Chartboost>();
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
