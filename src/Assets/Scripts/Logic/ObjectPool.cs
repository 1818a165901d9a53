/*
 * Keeps a list of copies of one prefab, created inactive in Awake, and hands out an inactive copy
 * on request. Active state marks a copy as in use: callers activate what Take returns and
 * deactivate it to give it back. When no copy is free, Take grows the list if expansion is enabled
 * and otherwise returns null; Reset deactivates every copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ColorSnake
{
    public class ObjectPool : MonoBehaviour
    {
        [Tooltip("Object to be pooled.")]
        public GameObject objectToPool;

        [Tooltip("Number of pooled object instances.")]
        public int amountToPool;

        [Tooltip("Indicate whether this is an Expanding Pool.")] [SerializeField]
        private bool shouldExpand = true;

        private List<GameObject> pool;

        private void Awake()
        {
            pool = new List<GameObject>();

            for (var i = 0; i < amountToPool; i++) {
                var tmp = Instantiate(objectToPool);

                tmp.SetActive(false);

                pool.Add(tmp);
            }
        }

        public GameObject Take()
        {
            // Scans in creation order, so the earliest free copy is returned.
            var objs = pool.Where(o => !o.activeSelf).ToList();

            if (0 < objs.Count) return objs.First();

            if (shouldExpand) {
                var tmp = Instantiate(objectToPool);

                tmp.SetActive(false);

                pool.Add(tmp);

                return tmp;
            }

            return null;
        }

        private void OnDestroy()
        {
            for (var i = 0; i < amountToPool; i++)
                Destroy(pool[i]);
        }

        public void Reset()
        {
            for (var i = 0; i < pool.Count; i++) {
                // Destroyed copies compare equal to null and are skipped.
                if (pool[i] == null)
                    continue;

                pool[i].SetActive(false);
            }
        }
    }
}
