/*
 * Fades its sprite in when enabled and out when a collider tagged Player enters its trigger, each
 * over duration seconds through DOTween.
 */
using UnityEngine;
using DG.Tweening;

namespace ColorSnake
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    public class FadeOutOnCollision : MonoBehaviour
    {
        [Tooltip("Fade out duration in seconds.")]
        [SerializeField] private float duration = 1f;
        private SpriteRenderer sr;

        private void Awake()
        {
            sr = GetComponent<SpriteRenderer>();
        }

        private void OnTriggerEnter2D(Collider2D o)
        {
            if (!o.CompareTag("Player")) return;
            FadeOut();
        }

        private void OnEnable()
        {
            // DOFade starts from the current alpha, so a sprite faded out earlier reappears
            // gradually when re-enabled.
            FadeIn();
        }

        private void FadeIn()
        {
            sr.DOFade(1f, duration);
        }

        private void FadeOut()
        {
            sr.DOFade(0f, duration);
        }
    }
}
