/*
 * Loops a CanvasGroup's alpha from max to min and back, pausing while disabled and resuming on
 * enable.
 */
using DG.Tweening;
using UnityEngine;

namespace CalsaLio.Utils.Effects
{
	public class UIAlphaFadeLoop : MonoBehaviour
	{
		[Range(0f, 1f), SerializeField]
		float min;
		[Range(0f, 1f), SerializeField]
		float max;
		[SerializeField]
		float duration;

		CanvasGroup canvasGroup;
		Sequence sequence;

		void Start () 
		{
			canvasGroup = GetComponent<CanvasGroup>();
			sequence = DOTween.Sequence();
			canvasGroup.alpha = max;
			// Each half takes duration/2, so a full cycle lasts duration; for example, 2 gives 1
			// second per half.
			sequence.Append(canvasGroup.DOFade(min, duration / 2f));
			sequence.Append(canvasGroup.DOFade(max, duration / 2f));
			sequence.SetLoops(int.MaxValue);
		}

		void OnEnable ()
		{
			sequence.Play();
		}

		void OnDisable ()
		{
			sequence.Pause();
		}
	}
}
