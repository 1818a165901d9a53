/*
 * Deactivates its GameObject a configurable delay after a collider tagged Player enters its
 * trigger.
 */
using System.Collections;
using UnityEngine;

namespace ColorSnake
{
    [RequireComponent(typeof(Collider2D))]
    public class DeactivateOnColision : MonoBehaviour
    {
        [Tooltip("Delay of deactivation (in seconds)")]
        [SerializeField] private float delay = 0.25f;
        private WaitForSeconds wait;

        private void Awake()
        {
            // The wait object is built once here, so changing delay after Awake has no effect.
            wait = new WaitForSeconds(delay);
        }

        private void OnTriggerEnter2D(Collider2D o)
        {
            if (!o.CompareTag("Player")) return;
            // Each entry starts its own coroutine, so repeated entries only deactivate an already
            // inactive object again.
            StartCoroutine(DeactivateAfterSeconds());
        }

        private IEnumerator DeactivateAfterSeconds()
        {
            yield return wait;
            gameObject.SetActive(false);
        }
    }
}
