/*
 * Shakes an object and then lets it fall. Begin records the local position and plays a rotation
 * shake twice. When that sequence completes, Update moves the object down at fallSpeed units per
 * second in local space. OnDisable puts it back at the recorded position and stops the fall, so it
 * can be used again.
 */
using DG.Tweening;
using UnityEngine;

namespace ColorSnake
{
    public class FallDownBehaviour : MonoBehaviour
    {
        [Tooltip("Falling speed")]
        [SerializeField] private float fallSpeed;
        [Tooltip("Duration of shake movement.")]
        [SerializeField] private float duration = 0.5f;
        [Tooltip("Strenght of shake movement before fall.")]
        [SerializeField] private Vector3 magnitude = new Vector3(0, 0, 1);
        private Vector3 initialLocalPos;
        private bool isFallingDown;

        public void Begin()
        {
            initialLocalPos = transform.localPosition;
            // OnComplete on a looped sequence fires after all loops, so the fall starts after
            // twice duration, 1s with the defaults.
            DOTween.Sequence().Append(transform.DOShakeRotation(duration, magnitude))
                .OnComplete(() => isFallingDown = true)
                .SetLoops(2)
                .SetEase(Ease.InBounce);
        }

        private void Update()
        {
            if (!isFallingDown) return;
            var pos = transform.localPosition;
            // fallSpeed defaults to 0, so nothing moves unless it is set in the inspector.
            pos.y -= fallSpeed * Time.deltaTime;
            transform.localPosition = pos;
        }

        private void OnDisable()
        {
            // An object disabled before its shake finishes keeps any shaken rotation and is not
            // moved back.
            if (!isFallingDown) return;
            transform.localPosition = initialLocalPos;
            isFallingDown = false;
        }
    }
}
