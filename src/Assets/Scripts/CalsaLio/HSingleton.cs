/*
 * A lazy singleton for components. Instance returns the cached object; otherwise it adopts the
 * only scene instance, or creates a new GameObject holding T and a DontDestroyOnLoad component.
 */
using UnityEngine;

namespace CalsaLio.Utils
{
	public class HSingleton<T> : MonoBehaviour where T : Component
	{
	   private static T instance;

	   protected static bool isQuitting;

	   public static T Instance
	   {
	       get
	       {
	           if (instance != null)
	           {
	           	return instance;
	           }

	           T[] singletons = FindObjectsOfType<T>();

	           if (singletons.Length == 1)
	           {
	           	instance = singletons[0];
	           	return instance;
	           }

	           if (singletons.Length > 1)
	           {
	           	Debug.LogError("More than 1 instance of singleton class!");
	           	// With duplicates it logs an error and returns the first one without caching it,
	           	// so later reads search again.
	           	return singletons[0];
	           }

	           // Once quitting is flagged, it returns null rather than creating a new object.
	           if (singletons.Length == 0 && isQuitting)
	           {
	           	return null;
	           }

	           if (singletons.Length == 0)
	           {
	           	var singleton = new GameObject(typeof(T).ToString());

	           	instance = singleton.AddComponent<T>();

	           	singleton.AddComponent<DontDestroyOnLoad>();
	           }

	           return instance;
	       }
	   }

	   void OnApplicationQuit()
	   {
	       isQuitting = true;
	   }
	}
}
