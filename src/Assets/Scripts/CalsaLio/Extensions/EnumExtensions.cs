/*
 * Tests whether every bit of flag is set in enumValue, comparing both as 64-bit integers.
 */
using System;

namespace CalsaLio.Utils.Extensions
{
	public static class EnumExtensions
	{
		public static bool EnumHasFlag(this Enum enumValue, Enum flag)
		{
			long value = Convert.ToInt64(enumValue);
			long testFlag = Convert.ToInt64(flag);

			return ((value & testFlag) == testFlag);
		}
	}
}
