/*
 * Spawns a pooled particle splash at this object's position, with an optional recolour. Splash and
 * SplashNoColor each cancel any pending splash coroutine and then start DoSplash. DoSplash waits a
 * frame, takes an object from the pool, parents it to the main camera and plays its particle
 * system. Only the last request made within a frame produces a splash.
 */
using System.Collections;
using UnityEngine;

namespace ColorSnake
{
    [RequireComponent(typeof(ObjectPool))]
    public class ColorSplashBehaviour : MonoBehaviour
    {
        private GameObject currentColorSplash;
        private ObjectPool pool;
        private Transform splashParent;

        public void Splash(Color32 color)
        {
            // Stopping first means a second call in the same frame replaces the first before it
            // spawns anything.
            StopAllCoroutines();
            StartCoroutine(DoSplash(true, color));
        }

        public void SplashNoColor()
        {
            StopAllCoroutines();
            StartCoroutine(DoSplash());
        }

        private void Awake()
        {
            pool = GetComponent<ObjectPool>();
        }

        private void Start()
        {
            splashParent = Camera.main.transform;
        }

        private IEnumerator DoSplash(bool useColor = false, Color32 color = new Color32())
        {
            // Waiting one frame is what lets a later call in the same frame cancel this one.
            yield return null;
            currentColorSplash = pool.Take();
            currentColorSplash.SetActive(true);
            var t = currentColorSplash.transform;
            // Parenting to the camera transform makes the splash move with the camera after it
            // spawns.
            t.SetParent(splashParent);
            t.position = transform.position;
            
            var ps = currentColorSplash.GetComponent<ParticleSystem>();
            if (useColor)
            {
                var newColor = new ParticleSystem.MinMaxGradient(color);
                var main = ps.main;
                main.startColor = newColor;
                // GetComponentsInChildren includes the root's own ParticleSystem, so the root gets
                // the same colour again.
                var childPtcl = currentColorSplash.GetComponentsInChildren<ParticleSystem>();
                foreach (var child in childPtcl)
                {
                    var childMain = child.main;
                    childMain.startColor = newColor;
                }
            }

            ps.Play();
        }
    }
}
