/*
 * Lets static code start coroutines on the shared CoroutineManager singleton instance.
 */
using System.Collections;
using UnityEngine;

namespace CalsaLio.Utils
{
	public class CoroutineManager : HSingleton<CoroutineManager>
	{
		public static new Coroutine StartCoroutine(IEnumerator routine)
		{
			return ((MonoBehaviour) Instance).StartCoroutine(routine);
		}
	}
}
