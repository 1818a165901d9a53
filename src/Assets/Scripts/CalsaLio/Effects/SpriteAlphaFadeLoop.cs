/*
 * Loops a SpriteRenderer's alpha from max down to min and back, each half taking duration/2
 * seconds. Play starts delay seconds after every enable and pauses on disable.
 */
using DG.Tweening;
using UnityEngine;

namespace CalsaLio.Utils.Effects
{
	public class SpriteAlphaFadeLoop : MonoBehaviour
	{
		[Range(0f, 1f), SerializeField]
		float min;
		[Range(0f, 1f), SerializeField]
		float max;
		[SerializeField]
		float duration;
		[SerializeField]
		float delay;

		SpriteRenderer spriteRenderer;
		Sequence sequence;

		void Start ()
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, max);
			sequence = DOTween.Sequence();
			sequence.Append(spriteRenderer.DOFade(min, duration / 2f));
			sequence.Append(spriteRenderer.DOFade(max, duration / 2f));
			// int.MaxValue loops keep the fade cycling practically without end.
			sequence.SetLoops(int.MaxValue);
			sequence.Pause();
		}

		System.Collections.IEnumerator StartSeq ()
		{
			yield return new WaitForSeconds(delay);
			
			sequence.Play();
		}

		void OnEnable ()
		{
			// Drops a pending delayed start, so re-enabling restarts the delay instead of stacking
			// coroutines.
			StopAllCoroutines();
			StartCoroutine(StartSeq());
		}

		void OnDisable ()
		{
			sequence.Pause();
		}
	}
}
