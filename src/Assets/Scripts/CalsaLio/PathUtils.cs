/*
 * Converts between absolute paths under Application.dataPath and project-relative paths that start
 * with "Assets".
 */
using System.IO;

namespace CalsaLio.Utils
{
	public static class PathUtils
	{
		const string ASSETS = "Assets";

		public static string GetFullPath(string path)
		{
			if(path.StartsWith(UnityEngine.Application.dataPath))
			{
				return path;
			}
			else if(path.StartsWith(ASSETS))
			{
				return Path.Combine(Directory.GetParent(UnityEngine.Application.dataPath).FullName, path);
			}
			
			// Any other path is treated as relative to Application.dataPath.
			return Path.Combine(UnityEngine.Application.dataPath, path);
		}

		public static string GetLocalPath(string path)
		{
			if(path.StartsWith(UnityEngine.Application.dataPath))
			{
				// Strips dataPath and the separator after it, so dataPath + "/Art/a.png" becomes
				// Assets/Art/a.png.
				return Path.Combine(ASSETS, path.Remove(0, UnityEngine.Application.dataPath.Length + 1));
			}
			else if(path.StartsWith(ASSETS))
			{
				return path;
			}

			return Path.Combine(ASSETS, path);
		}
	}
}
