/*
 * Appends an English ordinal suffix to an int, giving for example 1st, 22nd and 113th.
 */
using UnityEngine;

namespace CalsaLio.Utils
{
	public static class NumbersUtils
	{
		public static string AddOrdinal(this int number) 
	    {
	        // 11, 12 and 13 take "th" despite their last digit: 111 % 100 is 11, which gives
	        // 111th.
	        switch(number % 100) 
	        {
	            case 11:
	            case 12:
	            case 13:
	                return string.Format("{0:0}th", number);
	        }

	        // Negative inputs give negative remainders and so fall through to "th".
	        switch(number % 10) 
	        {
	            case 1:
	                return string.Format("{0:0}st", number);
	            case 2:
	                return string.Format("{0:0}nd", number);
	            case 3:
	                return string.Format("{0:0}rd", number);
	            default:
	           		return string.Format("{0:0}th", number);
	        }
	    }
	}
}
