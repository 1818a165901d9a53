/*
 * Static facade over PlayerPrefs and Resources for game code. Gameplay keeps a lost flag and the
 * current score in static fields and stores the best score. Economy stores soft currency and the
 * chosen customization item for each category. Development keeps callbacks by key, and Utils
 * caches config assets by type. The score must be set through SetCurrentScore before LoseGame for
 * a new best to be saved, and ContinueGame only has an effect after LoseGame. Economy checks items
 * against the CustomizationConfig that Utils.GetConfig loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalsaLio.Config;
using CalsaLio.Utils;
using CalsaLio.Utils.Extensions;
using CalsaLio.Utils.PlayerPrefs;
using UnityEngine;
using UnityEngine.Events;

namespace CalsaLio.API
{
	public static class HApi
	{
		public static class Gameplay
		{
			const string BEST_SCORE_KEY = "HApi.BestScore";
			const string CUSTOM_SAVE_KEY = "HApi.CustomSave.";

			static bool gameLost;
			static int currentScore;
			static AudioSource sfxSource;

			/// <summary>
			/// Subscriptions go straight to PauseManager.OnPause, so this class keeps no pause
			/// handler list of its own.
			/// </summary>
			public static event UnityAction<bool> OnGamePause
			{
				add { PauseManager.OnPause += value; }
				remove { PauseManager.OnPause -= value; }
			}

			public static event UnityAction OnGameContinue;

			public static void StartGame()
			{
				gameLost = false;
				currentScore = 0;
				Debug.Log("[HApi] Game started.");
			}

			public static void LoseGame(AnalyticsParamData[] parameters)
			{
				gameLost = true;

				// An unset key reads as 0. So a first loss at score 5 saves 5, a later loss at 3
				// leaves 5, and a score of 0 or below is never stored.
				if(currentScore > GetBestScore())
				{
					UnityEngine.PlayerPrefs.SetInt(BEST_SCORE_KEY, currentScore);
				}

				Debug.LogFormat("[HApi] Game lost with score {0}, best score {1}.", currentScore, GetBestScore());
			}

			public static void ContinueGame()
			{
				// Only a lost game can continue. The flag is cleared before dispatching, so two
				// calls after one loss fire OnGameContinue once.
				if(!gameLost)
				{
					return;
				}

				gameLost = false;
				Debug.Log("[HApi] Game continued.");
				OnGameContinue.Dispatch();
			}

			public static void SetCurrentScore(int score)
			{
				currentScore = score;
			}

			public static int GetBestScore()
			{
				return UnityEngine.PlayerPrefs.GetInt(BEST_SCORE_KEY);
			}

			public static T GetCustomSave<T>()
			{
				// The key includes the type's full name, so each save type gets its own entry, but
				// renaming or moving the type points at a new, empty entry.
				return new CustomPP<T>(CUSTOM_SAVE_KEY + typeof(T).FullName).Value;
			}

			public static void SetCustomSave<T>(T save)
			{
				new CustomPP<T>(CUSTOM_SAVE_KEY + typeof(T).FullName).Value = save;
			}

			public static void PlaySfx(AudioClip clip)
			{
				// The audio object is made on the first call and kept across scene loads. If it is
				// destroyed, Unity's null check makes the next call build a new one.
				if(sfxSource == null)
				{
					var audioObject = new GameObject("[HApi Audio]");
					audioObject.AddComponent<DontDestroyOnLoad>();
					sfxSource = audioObject.AddComponent<AudioSource>();
				}

				sfxSource.PlayOneShot(clip);
			}
		}

		public static class Development
		{
			static readonly Dictionary<string, UnityAction> customDevActions = new Dictionary<string, UnityAction>();

			public static void AddCustomDevAction(string key, UnityAction action, string customCategory)
			{
				// Indexer assignment replaces an action already stored under the key instead of
				// throwing.
				customDevActions[key] = action;
			}

			public static void RemoveCustomDevAction(string key)
			{
				customDevActions.Remove(key);
			}

			public static bool RunCustomDevAction(string key)
			{
				UnityAction action;
				// Returns false for an unknown key. Otherwise it returns Dispatch's result, which
				// the utility tests show is false for a null action or a destroyed target.
				return customDevActions.TryGetValue(key, out action) && action.Dispatch();
			}
		}

		public static class Economy
		{
			const string SOFT_CURRENCY_KEY = "HApi.SoftCurrency";
			const string ACTIVE_ITEM_KEY = "HApi.ActiveItem.";

			public static event UnityAction<CustomizationID> OnCustomizationItemActivated;

			public static void AddSoftCurrency(int amount)
			{
				UnityEngine.PlayerPrefs.SetInt(SOFT_CURRENCY_KEY, GetSoftCurrency() + amount);
			}

			public static int GetSoftCurrency()
			{
				return UnityEngine.PlayerPrefs.GetInt(SOFT_CURRENCY_KEY);
			}

			public static string GetActiveCustomizationItemID(string category)
			{
				// The default is the category's first configured item, or null when the category
				// is missing or has no items.
				return HPlayerPrefs.GetString(ACTIVE_ITEM_KEY + category, GetItems(category).FirstOrDefault());
			}

			public static void ActivateCustomizationItem(CustomizationID id)
			{
				// Unlisted items only log an error, so neither PlayerPrefs nor the activation
				// event ever sees them.
				if(!GetItems(id.category).Contains(id.itemID))
				{
					Debug.LogErrorFormat("[HApi] Unknown customization item '{0}' in '{1}'.", id.itemID, id.category);
					return;
				}

				HPlayerPrefs.SetString(ACTIVE_ITEM_KEY + id.category, id.itemID);
				OnCustomizationItemActivated.Dispatch(id);
			}

			static List<string> GetItems(string category)
			{
				var found = Utils.GetConfig<CustomizationConfig>().categories.Where(c => c.name == category);
				// The first category with a matching name wins. An unknown category gives an empty
				// list, never null, so callers can use Contains and FirstOrDefault directly.
				return found.Select(c => c.items).FirstOrDefault() ?? new List<string>();
			}
		}

		public static class Utils
		{
			static readonly Dictionary<Type, AbstractConfig> configs = new Dictionary<Type, AbstractConfig>();

			public static T GetConfig<T>() where T : AbstractConfig
			{
				AbstractConfig config;

				// Each type is loaded once from a Resources asset named after its short type name.
				// A failed load caches null as well, so it is not retried.
				if(!configs.TryGetValue(typeof(T), out config))
				{
					config = Resources.Load<T>(typeof(T).Name);
					configs[typeof(T)] = config;
				}

				return (T) config;
			}

			public static void SendAnalyticsEvent(string eventName, params AnalyticsParamData[] parameters)
			{
				// Only logs the event. When no parameters are passed, params gives an empty array
				// and nothing follows the colon.
				Debug.LogFormat("[Analytics] {0}: {1}", eventName, string.Join(", ", parameters.Select(p => p.name + "=" + p.value)));
			}
		}
	}

	public struct AnalyticsParamData
	{
		public readonly string name;
		public readonly object value;

		public AnalyticsParamData(string name, object value)
		{
			this.name = name;
			this.value = value;
		}
	}

	public struct CustomizationID
	{
		public readonly string category;
		public readonly string itemID;

		public CustomizationID(string category, string itemID)
		{
			this.category = category;
			this.itemID = itemID;
		}
	}
}
