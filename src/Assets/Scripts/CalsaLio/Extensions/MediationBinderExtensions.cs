/*
 * Returns the binder's binding for type T as an IMediationBinding, or null if it isn't one.
 */
using strange.extensions.mediation.api;
using UnityEngine;

namespace CalsaLio.Utils.Extensions
{
	public static class MediationBinderExtensions
	{
		public static IMediationBinding GetMediationBinding<T>(this IMediationBinder binder) where T : MonoBehaviour
		{
			return binder.GetBinding<T>() as IMediationBinding;
		}
	}
}
