/*
 * Gives one pointer API across platforms. Android and iOS players read the first touch. Everywhere
 * else, including the editor, the left mouse button is used.
 */
using UnityEngine;

namespace CalsaLio.Utils
{
	public static class HInput
	{
		public static bool IsInputPressed()
		{
			if(IsOnMobilePlatform())
			{
				return Input.touches.Length > 0;
			}

			return Input.GetMouseButton(0);
		}

		public static bool IsInputDown()
		{
			if(IsOnMobilePlatform())
			{
				// Only the first touch is checked for the Began phase.
				return Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Began;
			}

			return Input.GetMouseButtonDown(0);
		}

		public static Vector2 GetInputPosition()
		{
			if(IsOnMobilePlatform())
			{
				// With no touches the position falls back to Vector2.zero.
				return Input.touches.Length == 0 ? Vector2.zero : Input.touches[0].position;
			}

			return Input.mousePosition;
		}

		#region PRIVATE

		static bool IsOnMobilePlatform()
		{
			return (ApplicationUtil.Platform == RuntimePlatform.Android ||
					ApplicationUtil.Platform == RuntimePlatform.IPhonePlayer) &&
				   !Application.isEditor;
		}

		#endregion
	}
}
