/*
 * Common ScriptableObject base that HApi.Utils.GetConfig accepts for loading and caching.
 */
using UnityEngine;

namespace CalsaLio.Config
{
	public abstract class AbstractConfig : ScriptableObject
	{
	}
}
