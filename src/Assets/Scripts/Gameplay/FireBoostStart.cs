/*
 * Runs the explosion of a fire boost. CommenceExplosion sets the Explode trigger on every Animator
 * under this object. It then fades the root sprite and all its child sprites to transparent over
 * fadeoutTime and plays this particle system. After explosionTime it deactivates the root object.
 */
using System.Collections;
using DG.Tweening;
using Sirenix.Utilities;
using UnityEngine;

namespace ColorSnake
{
    [RequireComponent(typeof(ParticleSystem))]
    public class FireBoostStart : MonoBehaviour
    {
        [Tooltip("Time for explosion to last before object is deactivated.")]
        [SerializeField] private float explosionTime = 2f;

        [Tooltip("Time for shield fadeout animation.")]
        [SerializeField] private float fadeoutTime = 0.5f;

        [Tooltip("A reference to FireBoost root.")] [SerializeField]
        private GameObject fireBoostRootObject;

        private Animator[] childAnimators;
        private WaitForSeconds corWaitForSeconds;
        private SpriteRenderer fireBoostRootSr;
        private SpriteRenderer[] fireBoostRootChildSrs;
        private ParticleSystem ps;

        private void Awake()
        {
            ps = GetComponent<ParticleSystem>();
            childAnimators = GetComponentsInChildren<Animator>();
            fireBoostRootSr = fireBoostRootObject.GetComponent<SpriteRenderer>();
            // This array includes the root's own SpriteRenderer, so the root is faded twice in
            // Deactivate.
            fireBoostRootChildSrs = fireBoostRootObject.GetComponentsInChildren<SpriteRenderer>();
            // Built once here, so changes to explosionTime after Awake are ignored.
            corWaitForSeconds = new WaitForSeconds(explosionTime);
        }

        public void CommenceExplosion()
        {
            foreach (var animator in childAnimators)
            {
                animator.SetTrigger("Explode");
            }

            Deactivate();
        }

        private void Deactivate()
        {
            fireBoostRootSr.DOFade(0f, fadeoutTime);
            fireBoostRootChildSrs.ForEach(sr => sr.DOFade(0f, fadeoutTime));
            ps.Play();
            StartCoroutine(FadeAndDestroy());
        }

        private IEnumerator FadeAndDestroy()
        {
            yield return corWaitForSeconds;
            // The sprites stay transparent when deactivated, and nothing here restores their
            // alpha.
            fireBoostRootObject.SetActive(false);
        }
    }
}
