// Stand-in for the AppicSDK ads, analytics and rating SDK: no ad, report or popup is real. Each call logs one line
// of what it would show; a rewarded ad is always available and, when shown, is watched to its end.
using System;
using UnityEngine;
using AppicSDK.Common;

namespace AppicSDK.Common
{
	public class SingletonMonoBehavior<T> : MonoBehaviour where T : MonoBehaviour, new()
	{
		static T instance;

		public static T Instance {
			get {
				if (instance == null) {
					instance = new GameObject (typeof (T).Name).AddComponent<T> ();
				}
				return instance;
			}
		}
	}
}

namespace AppicSDK.Ads
{
	public class AdsManager : SingletonMonoBehavior<AdsManager>
	{
		public void ShowBanner () {
			Debug.Log ("ads: banner shown");
		}

		public void HideBanner () {
			Debug.Log ("ads: banner hidden");
		}

		public bool IsRewardedAdAvailable () {
			return true;
		}

		public void ShowRewardedAd (Action onWatched) {
			Debug.Log ("ads: rewarded video watched");
			onWatched ();
		}
	}
}

namespace AppicSDK
{
	public static class AppicManager
	{
		public static void ReportLevelSuccess () {
			Debug.Log ("analytics: level success");
		}
	}
}

namespace AppicSDK.Rating
{
	public class RatingManager : SingletonMonoBehavior<RatingManager>
	{
		public void ShowRatingPopup () {
			Debug.Log ("rating: popup shown");
		}
	}
}
