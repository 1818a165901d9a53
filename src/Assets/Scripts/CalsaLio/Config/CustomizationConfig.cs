/*
 * Config asset of named categories, each with a list of item IDs, read by HApi.Economy.
 */
using System;
using System.Collections.Generic;

namespace CalsaLio.Config
{
	public class CustomizationConfig : AbstractConfig
	{
		public List<Category> categories;

		[Serializable]
		public struct Category
		{
			public string name;
			public List<string> items;
		}
	}
}
