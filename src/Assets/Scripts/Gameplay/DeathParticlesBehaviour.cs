/*
 * Spawns a pooled death effect tinted with a given colour. DieDieDie cancels any pending spawn and
 * starts a coroutine. The coroutine waits a frame, takes an object from the pool and attaches it
 * to the given parent with the parent's rotation. It places the object at the x and y of pos, then
 * sets the start colour on every particle system inside it and plays them.
 */
using System.Collections;
using UnityEngine;

namespace ColorSnake
{
    [RequireComponent(typeof(ObjectPool))]
    public class DeathParticlesBehaviour : MonoBehaviour
    {
        private GameObject currentDeathPs;
        private ObjectPool pool;
        private Transform deathParent;

        public void DieDieDie(Vector3 pos, GameObject parent, Color32 color)
        {
            StopAllCoroutines();
            StartCoroutine(DoDieDieDie(pos, parent, true, color));
        }

        private void Awake()
        {
            pool = GetComponent<ObjectPool>();
        }

        private void Start()
        {
            deathParent = Camera.main.transform;
        }

        private IEnumerator DoDieDieDie(Vector3 pos, GameObject parent, bool useColor = false,
            Color32 color = new Color32())
        {
            // The one-frame wait lets a second call in the same frame cancel this spawn.
            yield return null;
            currentDeathPs = pool.Take();
            currentDeathPs.SetActive(true);
            var t = currentDeathPs.transform;
            t.SetParent(parent.transform);
            t.rotation = parent.transform.rotation;
            // Only x and y are used, so the effect's world z becomes 0 whatever pos.z is.
            t.position = Vector3.right * pos.x + Vector3.up * pos.y;

            
            // Without colour the effect is placed but nothing here plays it.
            if (!useColor) yield break;
            var gradient = new ParticleSystem.MinMaxGradient(color);
            var childPs = currentDeathPs.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in childPs)
            {
                var main = ps.main;
                main.startColor = gradient;
                // This list includes ps itself and its descendants, so nested systems receive the
                // same gradient more than once.
                var childChilds = ps.gameObject.GetComponentsInChildren<ParticleSystem>();
                foreach (var childChild in childChilds)
                {
                    var childChildMain = childChild.main;
                    childChildMain.startColor = gradient;
                }
                ps.Play();
            }
        }
    }
}
