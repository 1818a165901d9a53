/*
 * Controls a fire-boost pickup. Start finds the children named Explosion and Shine. Each enable
 * shifts the object sideways by a random amount between -2 and 2 and restarts the shine. Any
 * trigger contact plays the pickup's own particles, starts the explosion through FireBoostStart,
 * and stops and clears the shine.
 */
using CalsaLio.Utils.MinMaxRange;
using UnityEngine;

namespace ColorSnake
{
    public class FireBoost : MonoBehaviour
    {
        private FireBoostStart fireExplosionStarter;
        private ParticleSystem fireBoostShine;
        private ParticleSystem selfPs;
        private static readonly MinMaxFloat randomX = new MinMaxFloat(-2f, 2f);
        

        private void Start()
        {
            var fireBoostExplosion = transform.Find("Explosion").gameObject;
            fireExplosionStarter = fireBoostExplosion.GetComponent<FireBoostStart>();
            var fireBoostShineObj = transform.Find("Shine").gameObject;
            fireBoostShine = fireBoostShineObj.GetComponent<ParticleSystem>();
            selfPs = GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            var pos = Vector3.zero;
            pos.x = randomX.GetRandomValue();
            // Translate is relative, so offsets from repeated enables add up instead of resetting.
            gameObject.transform.Translate(pos);
            // On the first enable OnEnable runs before Start, so fireBoostShine is still null and
            // this check skips it.
            if (fireBoostShine != null)
                fireBoostShine.Play(true);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Any collider triggers this, not only the player.
            selfPs.Play();
            fireExplosionStarter.CommenceExplosion();
            fireBoostShine.Stop(true);
            fireBoostShine.Clear();
        }
    }
}
