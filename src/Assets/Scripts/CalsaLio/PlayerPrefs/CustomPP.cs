/*
 * Stores a typed preference as JSON in HPlayerPrefs under a key, and returns defaultValue while
 * the key is absent. Subclasses can override SetValue and GetValue to change the encoding.
 */
using UnityEngine;

namespace CalsaLio.Utils.PlayerPrefs
{
	public class CustomPP<T>
	{
		protected readonly string key;
		protected readonly T defaultValue;

		public CustomPP(string key, T defaultValue = default(T))
		{
			this.key = key;
			this.defaultValue = defaultValue;
		}

		public T Value
		{
			get
			{
				if(!HPlayerPrefs.HasKey(key))
				{
					return defaultValue;
				}
				
				return GetValue();
			}

			set	
			{ 
				SetValue(value);
			}
		}

		protected virtual void SetValue(T value)
		{
			HPlayerPrefs.SetString(key, JsonUtility.ToJson(value));
		}

		protected virtual T GetValue()
		{
			return JsonUtility.FromJson<T>(HPlayerPrefs.GetString(key, string.Empty));
		}

		/// <summary>
		/// Lets an instance stand in wherever a T is expected, reading Value on each conversion.
		/// </summary>
		public static implicit operator T(CustomPP<T> pref) => pref.Value;
	}
}
