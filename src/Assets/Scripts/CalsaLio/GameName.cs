/*
 * Builds a game name from the app's bundle identifier by removing a fixed prefix and every dot,
 * then caches the result on first read.
 */
using CalsaLio.Utils.Extensions;
using UnityEngine;

namespace CalsaLio.Utils
{
	public static class GameName
	{
		static string cachedGameName = string.Empty;

		const string UNKNOWN_GAME_NAME = "Unknown";
		const string PREFIX_TO_REMOVE_IN_BUNDLE = "com.norreren";

		public static string FromBundleID
		{
			get 
			{ 
				if(cachedGameName.IsNullOrEmpty())
				{
					cachedGameName = BundleIdToGameName(Application.identifier);
				}
				
				return cachedGameName; 
			}
		}

		public static string BundleIdToGameName(string bundleId)
		{
			string noPrefix = bundleId.Replace(PREFIX_TO_REMOVE_IN_BUNDLE, string.Empty);
			string noDots = noPrefix.Replace(".", string.Empty);
			
			// If nothing is left after stripping, for example when the identifier is only the
			// prefix plus dots, "Unknown" is returned.
			return !string.IsNullOrEmpty(noDots) ? noDots : UNKNOWN_GAME_NAME;
		}
	}
}
