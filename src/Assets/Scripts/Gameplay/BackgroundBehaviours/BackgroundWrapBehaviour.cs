/*
 * Builds an endless vertical background from pooled tiles that follow the main camera upward.
 * Start lays out a grid of 3 columns by 5 rows. Afterwards LateUpdate adds up camera movement, and
 * each time the total passes distanceToSpawn it starts two coroutines. One adds a new row above
 * the grid on the next frame, and the other, 2.5 seconds later, deactivates the oldest three tiles
 * and drops them. spawnedObjs keeps tiles in spawn order, so while every spawn succeeds its first
 * three entries are the lowest row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColorSnake
{
    [RequireComponent(typeof(ObjectPool))]
    public class BackgroundWrapBehaviour : MonoBehaviour
    {
        [Tooltip("Minimum distance to move befor spawning new row.")]
        [SerializeField] private float distanceToSpawn = 5.12f;
        private const int BG_TILES_COLUMNS_NUM = 3;
        private const int BG_TILES_ROWS_NUM = 5;
        private const float TEXTURE_HALF = 5.12f;
        /// <summary>
        /// lastCamPos starts at 0, so the first frame's delta includes the camera's starting y.
        /// </summary>
        private float lastCamPos, currDistance;
        /// <summary>
        /// Y of the next row to spawn; SetInitialBgItems overwrites it.
        /// </summary>
        private float lastY = -5;
        private ObjectPool pool;
        private Camera targetCamera;
        
        private readonly WaitForSeconds unholdWait = new WaitForSeconds(2.5f);
        private readonly List<Transform> spawnedObjs = new List<Transform>();

        private void Awake()
        {
            pool = GetComponent<ObjectPool>();
        }

        private void Start()
        {
            targetCamera = Camera.main;
            SetInitialBgItems();
        }

        private void LateUpdate()
        {
            // Net movement is summed, so moving down subtracts from progress toward the next row.
            currDistance += targetCamera.transform.position.y - lastCamPos;
            lastCamPos = targetCamera.transform.position.y;
            // Example: with distanceToSpawn 5.12 and the camera rising 0.2 per frame, the 26th
            // frame brings currDistance to 5.2 and spawns a row; the reset below throws away the
            // 0.08 overshoot.
            if (currDistance <= distanceToSpawn) return;
            StartCoroutine(SpawnRowInNextFrame());
            StartCoroutine(UnholdLastRow());
            currDistance = 0f;
        }

        private void SpawnOne(Vector3 position)
        {
            GameObject objFromPool = pool.Take();
            if (objFromPool == null)
            {
                Debug.LogError("Unable to obtain object from pool." +
                               "Game will not work properly.");
                return;
            }

            Transform objTransform = objFromPool.transform;
            objTransform.SetParent(transform);
            objTransform.localPosition = position;
            spawnedObjs.Add(objTransform);
            objFromPool.SetActive(true);
        }

        private void SetInitialBgItems()
        {
            // The grid starts at (-5.12, -15.36). Columns sit at x -5.12, 0 and 5.12, and rows at
            // y -15.36, -10.24, -5.12, 0 and 5.12, which leaves lastY at 10.24 for the next row.
            var pos = new Vector3(-1,-3,0) * TEXTURE_HALF;
            
            for (int i = 0; i < BG_TILES_ROWS_NUM; i++)
            {
                for (int j = 0; j < BG_TILES_COLUMNS_NUM; j++)
                {
                    SpawnOne(pos);
                    pos.x += TEXTURE_HALF;
                }
                pos.y += TEXTURE_HALF;
                // Returns x to the leftmost column for the next row.
                pos.x = -TEXTURE_HALF;
            }
            lastY = pos.y;
        }

        private IEnumerator SpawnRowInNextFrame()
        {
            yield return null;
            var pos = new Vector3(-TEXTURE_HALF, lastY, 0);
            for (int j = 0; j < BG_TILES_COLUMNS_NUM; j++)
            {
                SpawnOne(pos);
                pos.x += TEXTURE_HALF;
            }
            lastY += TEXTURE_HALF;
        }

        private IEnumerator UnholdLastRow()
        {
            yield return unholdWait;
            // Needs at least three tracked tiles, or RemoveRange throws.
            for (int j = 0; j < BG_TILES_COLUMNS_NUM; j++)
                spawnedObjs[j].gameObject.SetActive(false);
            spawnedObjs.RemoveRange(0, BG_TILES_COLUMNS_NUM);
        }
    }
}
