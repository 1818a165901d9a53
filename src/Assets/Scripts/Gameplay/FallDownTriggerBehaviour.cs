/*
 * When the player enters the trigger, picks one object from fallDownObjects at random and starts
 * its FallDownBehaviour. Nothing happens if MapGenConfig has verticalFlipMode on.
 */
using System.Collections.Generic;
using ColorSnake.Utils;
using CalsaLio.API;
using UnityEngine;

namespace ColorSnake
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class FallDownTriggerBehaviour : MonoBehaviour
    {
        [Tooltip("A reference to the object falling down.")]
        [SerializeField] private List<GameObject> fallDownObjects;
        private const string PLAYER_TAG = "Player";
        
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(PLAYER_TAG)) return;
            var cfg = HApi.Utils.GetConfig<MapGenConfig>();
            if (cfg.verticalFlipMode) return;
            var behaviour = fallDownObjects.GetRandomElement().GetComponent<FallDownBehaviour>();
            // A chosen object without FallDownBehaviour does nothing, and no other object is
            // tried.
            if (behaviour != null) behaviour.Begin();
        }
    }
}
