/*
 * Static pass-throughs to UnityEngine.PlayerPrefs for string reads and writes, key checks and
 * deletes; HApi.Economy uses them to store item choices.
 */
namespace CalsaLio.Utils.PlayerPrefs
{
	public static class HPlayerPrefs
	{
		public static bool HasKey(string key)
		{
			return UnityEngine.PlayerPrefs.HasKey(key);
		}

		public static string GetString(string key, string defaultValue)
		{
			return UnityEngine.PlayerPrefs.GetString(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			UnityEngine.PlayerPrefs.SetString(key, value);
		}

		public static void DeleteKey(string key)
		{
			UnityEngine.PlayerPrefs.DeleteKey(key);
		}
	}
}
