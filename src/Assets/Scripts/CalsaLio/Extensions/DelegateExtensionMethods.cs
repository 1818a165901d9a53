/*
 * Checks that a delegate is non-null and, unless static, that its target isn't null or destroyed.
 */
using System;

namespace CalsaLio.Utils.Extensions
{
	public static class DelegateExtensionMethods
	{
		public static bool IsValid(this Delegate del)
		{
			return del != null && (del.Method.IsStatic || del.Target != null && !del.Target.Equals(null));
		}
    }
}
