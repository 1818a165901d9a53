/*
 * Keeps the GameObject it sits on alive across scene loads, starting from Awake.
 */
using UnityEngine;

namespace CalsaLio.Utils
{
	public class DontDestroyOnLoad : MonoBehaviour
	{
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
	}
}
