/*
 * Rotates the object without end: 1s to 180 degrees on z, then 1s back to 0, looped with an
 * InBounce ease. The tween is killed on destroy so it stops driving the destroyed transform.
 */
using UnityEngine;
using DG.Tweening;

namespace ColorSnake
{
    public class Fuzz : MonoBehaviour
    {
        private Sequence tween;
        private void Start()
        {
            Play();
        }

        private void Play()
        {
            tween = DOTween.Sequence()
                .Append(transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 1f))
                .Append(transform.DOLocalRotate(Vector3.zero, 1f))
                .SetEase(Ease.InBounce)
                .SetLoops(-1);
        }

        private void OnDestroy()
        {
            tween?.Kill();
        }
    }
}
