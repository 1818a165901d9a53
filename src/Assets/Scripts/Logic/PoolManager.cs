/*
 * Indexes the listed pool objects by GameObject name in Awake and keeps itself across scene loads;
 * GetPool looks a pool up by name and Reset deactivates every copy in every pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ColorSnake
{
    public class PoolManager : MonoBehaviour
    {
        [Tooltip("List of desired Object Pools.")] [SerializeField]
        private List<GameObject> poolList;

        private readonly Dictionary<string, GameObject> poolDict = new Dictionary<string, GameObject>();

        private void Awake()
        {
            // Duplicate names make Dictionary.Add throw.
            foreach (var go in poolList) poolDict.Add(go.name, go);

            DontDestroyOnLoad(this);
        }

        public ObjectPool GetPool(string n)
        {
            // An unknown name throws KeyNotFoundException rather than returning null.
            var go = poolDict[n];

            return go != null ? go.GetComponent<ObjectPool>() : null;
        }

        public void Reset()
        {
            foreach (var kp in poolDict)
            {
                var pool = kp.Value.GetComponent<ObjectPool>();

                pool.Reset();
            }
        }
    }
}
