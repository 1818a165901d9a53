/*
 * Lists the scripting define symbols the framework knows, each paired with the plugins it depends
 * on, so a caller can show which packages a symbol needs. The directives list holds those pairs,
 * and basePlugins holds a separate set under the framework's own name. GetRequiredPlugins turns a
 * set into comma-separated text, using the label from frameworkPluginsVersions where one exists
 * and the enum name otherwise.
 */
using System.Collections.Generic;

namespace CalsaLio.Utils
{
	public static class HScriptingSymbols
	{
		public static readonly string DEFINE_ADS = "ADS";
		public static readonly string DEFINE_UNITY_ADS_SERVICE = "UNITY_ADS_SERVICE";
		public static readonly string DEFINE_MOPUB_ADS_SERVICE = "MOPUB_ADS_SERVICE";
		public static readonly string DEFINE_ANALYTICS = "ANALYTICS";
		public static readonly string DEFINE_AUTH = "AUTH";
		public static readonly string DEFINE_DATABASE = "DATABASE";
		public static readonly string DEFINE_LEADERBOARDS = "LEADERBOARDS";
		public static readonly string DEFINE_REMOTE_CONFIG = "REMOTE_CONFIG";
		public static readonly string DEFINE_PURCHASES = "PURCHASES";
		
		/// <summary>
		/// Plugins a define can depend on; any member without a label is printed by its enum name.
		/// </summary>
		public enum HPlugins
		{
			DoTween,
			TextMeshPro,
			VungleAds,
			UnityAds,
			HBI,
			AppsFlyer,
			Firebase,
			MoPub,
			UnityPurchasing,
			UnityChannel
		}

		public struct Plugins
		{
			public readonly string name;
			readonly HPlugins[] requiredPlugins;
			
			/// <summary>
			/// Because of params, a define can be built with no plugins and an empty array, as
			/// DEFINE_ADS is.
			/// </summary>
			public Plugins(string name, params HPlugins[] plugins)
			{
				this.name = name;
				this.requiredPlugins = plugins;
			}

			public string GetRequiredPlugins()
			{
				string result = string.Empty;
				
				// For example, UnityPurchasing and UnityChannel give "UnityPurchasing,
				// UnityChannel", since neither has a label; an empty array gives an empty string.
				for(int i = 0; i < requiredPlugins.Length; i++)
				{
					if(i > 0)
					{
						result += ", ";
					}
					
					HPlugins plugin = requiredPlugins[i];
					string pluginVersion;

					if(frameworkPluginsVersions.TryGetValue(plugin, out pluginVersion))
					{
						result += pluginVersion;
					}
					else
					{
						result += plugin;
					}
				}
				
				return result;
			}
		}

		public static readonly List<Plugins> directives = new List<Plugins>
		{
			new Plugins(DEFINE_ADS),
			new Plugins(DEFINE_UNITY_ADS_SERVICE,
						HPlugins.UnityAds),
			new Plugins(DEFINE_MOPUB_ADS_SERVICE,
						HPlugins.MoPub),
			new Plugins(DEFINE_ANALYTICS,
						HPlugins.HBI,
						HPlugins.AppsFlyer,
						HPlugins.Firebase),
			new Plugins(DEFINE_AUTH,
						HPlugins.Firebase),
			new Plugins(DEFINE_DATABASE,
						HPlugins.Firebase),
			new Plugins(DEFINE_LEADERBOARDS,
						HPlugins.Firebase),
			new Plugins(DEFINE_REMOTE_CONFIG,
						HPlugins.Firebase),
			new Plugins(DEFINE_PURCHASES,
						HPlugins.UnityPurchasing,
						HPlugins.UnityChannel)
		};

		public static Plugins basePlugins = new Plugins("CalsaLio",
														HPlugins.DoTween,
														HPlugins.TextMeshPro);

		/// <summary>
		/// Labels shown instead of enum names. The dictionary is read only when GetRequiredPlugins
		/// runs, so declaring it after directives does not matter for static initialization.
		/// </summary>
		static readonly Dictionary<HPlugins, string> frameworkPluginsVersions = new Dictionary<HPlugins, string>
		{
			{HPlugins.VungleAds, "VunglePlugin-6.2.0"},
			{HPlugins.AppsFlyer, "AppsFlyerUnityPlugin_v4.14.3"},
			{HPlugins.Firebase, "firebase_unity_sdk_4.5.2"},
			{HPlugins.MoPub, "MoPubUnity + Adapters"},
			{HPlugins.UnityAds, "Enable Build-in ads option in Services:Ads "}
		};
	}
}
