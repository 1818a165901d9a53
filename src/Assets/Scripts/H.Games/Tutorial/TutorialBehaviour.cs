/*
 * Hides the tutorial by deactivating the GameObject it is attached to.
 */
using UnityEngine;

namespace H.Games.Template.Tutorial
{
	public class TutorialBehaviour : MonoBehaviour
	{
		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
