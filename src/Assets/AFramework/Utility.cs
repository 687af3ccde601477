using UnityEngine;

namespace AFramework
{
	public static class Utility
	{
		public static bool HasInternet()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		/// <summary>Seconds as "m:ss", or "h:mm:ss" from an hour on.</summary>
		public static string TimeFormat(float seconds)
		{
			int total = Mathf.Max(0, Mathf.FloorToInt(seconds));
			if (total >= 3600)
				return string.Format("{0}:{1:00}:{2:00}", total / 3600, total / 60 % 60, total % 60);
			return string.Format("{0}:{1:00}", total / 60, total % 60);
		}
	}
}

namespace GameOption
{
	public static class TransformExtensions
	{
		/// <summary>The first descendant, depth first, whose name starts with the prefix.</summary>
		public static Transform FindDeepChildWithStartName(this Transform parent, string prefix)
		{
			foreach (Transform child in parent)
			{
				if (child.name.StartsWith(prefix))
					return child;
				var found = child.FindDeepChildWithStartName(prefix);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
