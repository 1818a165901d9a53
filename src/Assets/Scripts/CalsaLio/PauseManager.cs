/*
 * Forwards Unity's application pause and focus callbacks to static events stored on the singleton
 * instance.
 */
using CalsaLio.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace CalsaLio.Utils
{
	public class PauseManager : HSingleton<PauseManager>
	{
		public static event UnityAction<bool> OnPause
		{
			// Subscribing creates the singleton if none exists; removing a handler skips the
			// singleton when Instance is null, for example while quitting.
			add { Instance.onPause += value; }
			remove
			{
				if(Instance != null)
				{
					Instance.onPause -= value;
				}
			}
		}
		event UnityAction<bool> onPause;

		public static event UnityAction<bool> OnFocus
		{
			add
			{
				Instance.onFocus += value;
			}
			remove
			{
				if(Instance != null)
				{
					Instance.onFocus -= value;
				}
			}
		}
		event UnityAction<bool> onFocus;

		void OnApplicationPause(bool pauseStatus)
		{
			onPause.Dispatch(pauseStatus);
		}

		void OnApplicationFocus(bool hasFocus)
		{
			onFocus.Dispatch(hasFocus);
		}
	}
}
