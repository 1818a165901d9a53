/*
 * Color helpers that replace the alpha, or darken or lighten the RGB channels on a 0–255 scale
 * while keeping alpha.
 */
using UnityEngine;

namespace CalsaLio.Utils.Extensions
{
	public static class ColorExtensions
	{
		public static Color FromAlpha(this Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}

		public static Color ChangeColorBrightness(this Color color, float correctionFactor)
		{
			Color32 newColor = color;
			float red = newColor.r;
			float green = newColor.g;
			float blue = newColor.b;

			if(correctionFactor < 0f)
			{
				// A negative factor darkens: −0.25 scales each channel by 0.75, so 200 becomes
				// 150.
				correctionFactor = 1 + correctionFactor;
				red *= correctionFactor;
				green *= correctionFactor;
				blue *= correctionFactor;
			}
			else
			{
				// A positive factor moves toward 255: 0.5 turns 100 into 177.5, which the byte
				// cast truncates to 177.
				red = (255f - red) * correctionFactor + red;
				green = (255f - green) * correctionFactor + green;
				blue = (255f - blue) * correctionFactor + blue;
			}

			newColor.r = (byte) red;
			newColor.g = (byte) green;
			newColor.b = (byte) blue;

			return newColor;
		}
	}
}
