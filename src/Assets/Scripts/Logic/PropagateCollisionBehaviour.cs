/*
 * Passes every 2D trigger entry on this object to the assigned Player, so its colliders behave as
 * the player's own.
 */
using UnityEngine;

namespace ColorSnake
{
    public class PropagateCollisionBehaviour : MonoBehaviour
    {
        [Tooltip("A reference to Player.")] [SerializeField]
        private Player player;

        private void OnTriggerEnter2D(Collider2D other)
        {
            player.OnTriggerEnter2D(other);
        }
    }
}
